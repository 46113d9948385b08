/// <summary>
/// Holds the string identifiers for configuration data as compile-time constants, so other code can
/// use a named member in place of repeating a literal. Each value is a lowercase identifier. Most
/// end in _data, but several do not, such as edit_source_page_list, emitter_ui_config,
/// net_error_code and shop_config. Two values keep a camelCase word inside them
/// (diamondExchange_data, producerLevel_data), so a value cannot be rebuilt from its member name by
/// a simple rule. All values are distinct, but ShopGoods and ShopGoodssss differ only by trailing
/// letters, so take care when choosing between them. Because these are const fields, C# copies each
/// value into any assembly that references it when that assembly is compiled, so changing a value
/// also means rebuilding those assemblies.
/// </summary>
public static class ConfigDataName
{
    public const string AdData = "ad_data";
    public const string AnimationData = "animation_data";
    public const string AudioData = "audio_data";
    public const string BossListData = "boss_list_data";
    public const string BossPresetsData = "boss_presets_data";
    public const string CameraData = "camera_data";
    public const string ColliderData = "collider_data";
    public const string DeathTackListData = "death_tack_list_data";
    public const string DiamondExchangeData = "diamondExchange_data";
    public const string EditSourcePageList = "edit_source_page_list";
    public const string EditSourceCustomPageList = "edit_source_custom_page_list";
    public const string EffectData = "effect_data";
    public const string GlobalVarData = "global_var_data";
    public const string PortraitData = "portrait_data";
    public const string ResourceListData = "resource_list_data";
    public const string UiListData = "ui_list_data";
    public const string BackgroundUiListData = "background_ui_list_data";
    public const string AdventureLevelListData = "adventure_level_list_data";
    public const string PageData = "page_data";
    public const string PhysicConfigData = "physic_config_data";
    public const string StageData = "stage_data";
    public const string PlayerLevelData = "player_level_data";
    public const string ProducerLevelData = "producerLevel_data";
    public const string NicknameData = "nickname_data";
    public const string EmitterUiConfig = "emitter_ui_config";
    public const string EditSourceListData = "edit_source_list_data";
    public const string LoadPromptData = "load_prompt_data";
    public const string NetErrorCode = "net_error_code";
    public const string MusicCopyrightData = "music_copyright_data";
    public const string KeywordFilterData = "keyword_filter_data";
    public const string OutstandingCustomLevelData = "outstanding_custom_level_data";
    public const string LevelData = "level_data";
    public const string ItemData = "item_data";
    public const string ShopConfig = "shop_config";
    public const string Shopaaa = "shopaaa";
    public const string ShopGoodssss = "shop_goodssss";
    public const string ShopGoods = "shop_goods";
    public const string ShopPart = "shop_part";
    public const string OfficialShopGoods = "official_shop_goods";
    public const string ObjectTypeData = "object_type_data";
    public const string CustomModelListData = "custom_model_list_data";
    public const string CustomSkinCompressCoefficientData = "custom_skin_compress_coefficient_data";
    public const string ShareData = "share_data";
    public const string LoginRewardData = "login_reward_data";
}
