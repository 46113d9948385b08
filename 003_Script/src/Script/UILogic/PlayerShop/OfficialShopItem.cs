/*
 * Shop entry for official goods built from config. It redraws the whole row itself instead of
 * using the base cache and download path, loads the thumbnail from the image root, shows how many
 * entries the package's edit-source page holds, and buys through ShopModule rather than a network
 * command.
 */
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using Script.Module;
using Script.Module.Currency;
using Script.Module.Resource;

namespace Script.UILogic.PlayerShop
{
    public class OfficialShopItem : PlayerShopItem
    {
        private EditSourcePageListData editSource;

        protected override void Awake() 
        {
            base.Awake();
        }

        private void OnDestroy()
        {
        }

          /// <summary>
          /// Replaces the base view without calling it, so no thumbnail cache lookup or download
          /// happens. The amount badge is hidden when the package has no page.
          /// </summary>
          protected override void UpdateView()
        {
			if (locker) {
                locker.SetActive(_data.IsLocked);
            }

            if (IdText) 
            {
                IdText.text = "ID: " + _data.Id.ToString();
            }
            Name.text = _data.Name;
            CurrencyIcon.sprite = ResourceModule.GetCurrencyIcon(_data.BuyType);
            Price.text = _data.Price.ToString();
            PurchasedText.text = _data.TotalPurchased.ToString();

            Icon.sprite = ResourceModule.CreateUISprite(GameConfigData.GetImageRootPath(Data.Thumb), Icon.rectTransform.rect);

            SetAmountText(GetResCount());

            AuthorText.text = _data.Author;
            UpdatePurchased();
        }

        /// <summary>
        /// Loads the edit_source_page_list config on first use and keeps it in editSource. Returns
        /// the entry count of the page for this PackageId, or 0 when there is no such page.
        /// </summary>
        private int GetResCount()
        {
            if (editSource == null)
            {
                editSource = DataConfigManager.GetInstance().GetConfigData<EditSourcePageListData>("edit_source_page_list");
            }
            EditSourcePageData page = editSource.GetPageData(_data.PackageId);
            int result = 0;
            if (page != null)
            {
                return page.Data.Count;
            }
            return result;
        }

        protected override void BuyRequest()
        {
            GameManager.GetInstance().GetModule<ShopModule>().BuyItem(_data.Id);
        }
        
    }    
    
    public class OfficialShopItemData:PlayerShopItemData
    {
    }
}
