/*
 * Shows the scene player as a dressing preview. OpenMirror dresses the player with the given or
 * the account's role and clothes, plays an animation, calls MoveOutView and points an orthographic
 * camera at the body. The rotation methods turn the player's body while the mirror is open.
 * CloseMirror restores the body rotation stored at open, destroys the camera and plays Running.
 * The player reference is set by OpenMirror, so SetRotation, RotateRole, SetRoleRotaion and
 * InitPostion need it to have run first.
 */
using Script.Manager.Object.ObjectLogic;
using Script.Manager.Game;
using Script.Manager.Object;
using UnityEngine;
using Script.Module.Account;

namespace Script.Module.DrassingMirror
{
    public class DrassingMirror : GameModuleBase
    {
        private Player player;
        private Camera camera;
        /// <summary>
        /// Body rotation captured when the mirror opens and restored by ResetRotation.
        /// </summary>
        private Quaternion bodyRotaionStore;
        /// <summary>
        /// True while the mirror camera exists; InitialCamera creates a camera only when this is
        /// false, and CloseMirror clears it.
        /// </summary>
        public bool isInitial = false;

        public void OpenMirror(int roleID, int[] clothesID, string animationStateName = "Idle")
        {
            player = ObjectManager.GetInstance().GetPlayer();
            player.playerClothes.SetClothes(roleID, clothesID);
            player.SetRotaion(new Vector3(0, 0, 0));
            player.PlayAnimation(animationStateName);
            player.MoveOutView();
            bodyRotaionStore = player.playerClothes.body.rotation;//存储一开始游戏角色的四元数
            InitialCamera();
        }

        /// <summary>
        /// Opens the mirror with the logged-in account's role image, its equipment and the Idle
        /// animation.
        /// </summary>
        public void OpenMirror()
        {
            AccountModule t_AccountManager = GameManager.GetInstance().GetModule<AccountModule>();
            int roleId = t_AccountManager.CurrentAccount.roleData.GetRoleImg();
            int[] clothesId = t_AccountManager.CurrentAccount.roleData.GetRoleEquip();
            OpenMirror(roleId, clothesId, "Idle");
        }

        /// <summary>
        /// Does nothing unless an account is logged in and the player is set.
        /// </summary>
        public void ResetClothes(string anim = "Idle")
        {
            AccountModule accountModule = GameManager.GetInstance().GetModule<AccountModule>();
            if (accountModule.HasLogin)
            {
                int roleId = accountModule.CurrentAccount.roleData.GetRoleImg();
                int[] clothesId = accountModule.CurrentAccount.roleData.GetRoleEquip();
                if (player)
                {
                    player.playerClothes.SetClothes(roleId, clothesId);
                    player.PlayAnimation(anim);
                }
            }
        }

        public void CloseMirror()
        {
            isInitial = false;
            ResetRotation();
            if (camera != null) GameObject.Destroy(camera.gameObject);
            if (player)
            {
                player.PlayAnimation("Running");
            }
        }

        public void ResetRotation()
        {
            if (player != null && player.playerClothes != null && player.playerClothes.body != null)
            {
                player.playerClothes.body.rotation = bodyRotaionStore;//赋值游戏角色的初始四元数
            }
        }

        public void SetRotation(Vector3 rotation)
        {
            player.playerClothes.body.rotation = Quaternion.Euler(rotation);
        }

        public void RotateRole(Vector3 rotate)
        {
            Quaternion tq = player.playerClothes.body.rotation;
            Quaternion tq1 = Quaternion.Euler(rotate);
            // Multiplying the current rotation on the right applies the Euler turn in the body's
            // local axes; for example, (0, 90, 0) turns the body a further 90 degrees about its
            // own up axis.
            tq1 = tq * tq1;
            player.playerClothes.body.rotation = tq1;
        }

        public void SetRoleRotaion(Quaternion rot)
        {
            player.playerClothes.body.rotation = rot;
        }

        private void InitialCamera()
        {
            if (!isInitial)
            {
                GameObject go = GameObject.Instantiate(Resources.Load("DrassingMirrorCamera")) as GameObject;
                camera = go.GetComponent<Camera>();
                camera.orthographic = true; //设置摄像机参数
                camera.orthographicSize = 1.4f;
                isInitial = true;
            }

            // Places the camera 1 unit above and 2 units behind (negative z) the body on every
            // open, even when the camera is reused.
            camera.transform.position = player.playerClothes.body.position + new Vector3(0, 1, -2);
        }

        public void InitPostion()
        {
            player.MoveOutView();
            if (camera)
            {
                camera.transform.position = player.playerClothes.body.position + new Vector3(0, 1, -2);
            }
        }
    }
}
