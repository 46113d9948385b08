/*
 * Music list with a link button that opens the trimmed Url text through Application.OpenURL; every
 * item is reported as Internal audio.
 */
using PhysicsProject.Scripts;
using Script.Manager.GameAudio;
using Script.UILogic.Common;
using UgcCore.EventCore;
using UgcCore.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.MusicSelect
{
    public class PCSelectedList : MusicListBase
    {
        public Button LinkBtn;
        public Text Url;
        protected override void Awake()
        {
            base.Awake();
            LinkBtn.onClick.AddListener(OnLink);
        }

        public override void OnInited()
        {
            base.OnInited();
        }


        void OnLink()
        {
            Application.OpenURL(Url.text.Trim());
        }
 
        protected override AudioFileInfoType FileType(MusicItemBase item)
        {
            return AudioFileInfoType.Internal;
        }
    }
}
