/*
 * Passes Unity's renderer visibility callbacks on to the CoreObject given in Init by setting its
 * Visible flag. Init must run before the renderer first becomes visible or invisible.
 */
using UgcCore.GameApplicationCore;
using UgcCore.ObjectCore.Logic;
using UnityEngine;

namespace UgcCore.ObjectCore.Renderer
{
    public class CoreRenderer : MonoBehaviour
    {
        protected CoreObject _coreObject;

        public virtual void Init(CoreObject coreObject)
        {
            _coreObject = coreObject;
        }

        public CoreObject GetCoreObject()
        {
            return _coreObject;
        }

        private void OnBecameVisible()
        {
            _coreObject.Visible = true;
        }

        private void OnBecameInvisible()
        {
            _coreObject.Visible = false;
        }
    }
}
