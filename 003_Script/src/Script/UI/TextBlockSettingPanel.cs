/*
 * Edits a text block's text, font size and colour while the panel is open. Each change is written
 * into the TextBlockData the panel was given and mirrored on a preview Text. The data arrives
 * through SetObjectData, and OnShow copies it into the controls. Colour swatches built from
 * btnParent's children and a free colour picker both feed SetColor, while CheckColor and
 * OnToggleClick keep lastPageId on the lit swatch. Font size moves in steps of 15 between fixed
 * limits and is shown as a level from 1 to 8. OnHide dispatches text_block_edit_complete with the
 * edited data and clears the swatch highlight.
 */
using System.Collections.Generic;
using Script.Events;
using Script.Manager.GameAudio;
using Script.Module.KeywordFilter;
using Script.UILogic;
using Script.UILogic.Common;
using Script.UILogic.Component;
using Script.Config.ConfigData;
using Script.Interfaces;
using Script.Manager.Object;
using Script.Manager.Object.ObjectData;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;
using Util.UI;
using GameEditEvent = Script.Events.GameEditEvent;

namespace Script.UI
{
    public class TextBlockSettingPanel : EditCommonPanel
    {
        /// <summary>
        /// Limits for the step buttons: a size already at or past a limit is not stepped further.
        /// </summary>
        private int fontSizeMax = 120;
        private int fontSizeMin = 15;
        public GameObject btnParent;
        public InputField textInputField;
        public Button enlargeBtn;
        public Button narrowBtn;
        public Button closeBtn;
        public Text text;

        private TextBlockData _blockData;

        public int maxNum = 16;
        private int currentCount;
        private int intLevel = 1;
        public Text textLevel;
        private List<PageToggle> pageToggles = new List<PageToggle>();
        private Dictionary<int, PageToggle> pagesDic = new Dictionary<int, PageToggle>();
        private Dictionary<int, Color> colorDic = new Dictionary<int, Color>();
        private Dictionary<Color, int> colorToIndex = new Dictionary<Color, int>();

        public ColorPicker CumstomColor;
        private int lastPageId = -1;
        
        protected override void OnInited()
        {
            base.OnInited();
            textInputField.onEndEdit.AddListener(OnInputEditEnd);
            enlargeBtn.onClick.AddListener(OnEnlargeClick);
            narrowBtn.onClick.AddListener(OnNarrowClick);
            closeBtn.onClick.AddListener(Hide);

            //限制输入的内容长度
            textInputField.onValidateInput = new InputLimitTool(textInputField, 16).OnValidateInput;

            // Child order fixes each swatch id: child i gets id i, and its image colour becomes
            // its preset. colorToIndex maps that colour back to i, so the child colours must be
            // distinct, because Dictionary.Add throws on a duplicate key.
            for (int i = 0; i < btnParent.transform.childCount; i++)
            {
                var image = btnParent.transform.GetChild(i).GetComponent<Image>();
                var toggle = btnParent.transform.GetChild(i).GetComponent<PageToggle>();
                pagesDic.Add(i, toggle);
                colorDic.Add(i, image.color);
                toggle.onClickEvent.AddListener(OnToggleClick);

                // All swatches start unlit, matching lastPageId -1, which means none is selected.
                toggle.OnlyChangeState(false);

                colorToIndex.Add(image.color, i);
                toggle.id = i;
            }

            CumstomColor.onValueChanged.AddListener(OnColorChanged);
        }

        private void OnToggleClick(int arg0)
        {
            //如果选项相同则不变
            if (lastPageId == arg0)
            {
                pagesDic[arg0].OnlyChangeState(true);
                return;
            }
            pagesDic[arg0].OnlyChangeState(true);
            if (lastPageId != -1)
            {
                pagesDic[lastPageId].OnlyChangeState(false);
            }

            lastPageId = arg0;
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            CumstomColor.CurrentColor = colorDic[lastPageId];
        }

        /// <summary>
        /// Highlights the swatch whose colour matches exactly; a custom colour with no match turns
        /// off the last swatch and clears lastPageId.
        /// </summary>
        private void CheckColor(Color color)
        {
            if (colorToIndex.ContainsKey(color))
            {
                var id = colorToIndex[color];
                //如果选项相同则不变
                if (lastPageId == id)
                {
                    pagesDic[id].OnlyChangeState(true);
                    return;
                }
                if (lastPageId != -1)
                {
                    pagesDic[lastPageId].OnlyChangeState(false);
                }

                pagesDic[id].OnlyChangeState(true);
                lastPageId = id;
            }
            else
            {
                if (lastPageId != -1)
                {
                    pagesDic[lastPageId].OnlyChangeState(false);
                    lastPageId = -1;
                }
            }
        }
        private void OnColorChanged(Color color)
        {
            SetColor(color);
        }

        private void SetColor(Color color)
        {
            text.color = color;
            // The colour goes into the data immediately, not when the panel closes.
            _blockData.TextColor = color;
            CheckColor(color);
        }

        public void SetFontSize()
        {
            // The preview renders 20 points larger than the stored size, so a stored 45 shows at
            // 65.
            text.fontSize = _blockData.FontSize + 20;
            text.text = _blockData.BlockText;
            ShowTextLevel();
        }

        private void OnEdit(CoreEvent obj)
        {
            _blockData = (obj as GameEditEvent.TextBlockEditEvent).Data;
            Show();
        }

        private void OnNarrowClick()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            // Steps down only while above the minimum: 30 becomes 15, and then 15 stays 15.
            if (_blockData.FontSize > fontSizeMin)
            {
                _blockData.FontSize -= 15;
            }

            SetFontSize();
        }

        private void OnEnlargeClick()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            // Steps up only while below the maximum: 105 becomes 120, and then it stops.
            if (_blockData.FontSize < fontSizeMax)
            {
                _blockData.FontSize += 15;
            }

            SetFontSize();
        }

        private void OnInputEditEnd(string arg0)
        {
            if (RestrictWordFilterModule.ContainsRestrictedWord(arg0))
            {
                // A restricted word clears the field and raises an alert, leaving BlockText and
                // the preview at their previous values.
                textInputField.text = "";
                Alert.ShowWithKey("sensitive_word", AlertShowType.Return);
                return;
            }

            _blockData.BlockText = arg0;
            text.text = arg0;
        }

        protected override void OnShow()
        {
            base.OnShow();
            // SetFontSize and SetColor read _blockData, so SetObjectData must have supplied it
            // before Show.
            SetFontSize();
            SetColor(_blockData.TextColor);
            // The picker is set after SetColor has already lit any swatch that matches the stored
            // colour.
            CumstomColor.CurrentColor = _blockData.TextColor;
            textInputField.text = _blockData.BlockText;
        }

        private void ShowTextLevel()
        {
            // Only multiples of 15 from 15 to 120 get a label, mapping 15 to 1 up to 120 to 8. Any
            // other size leaves the previous label unchanged.
            switch (_blockData.FontSize)
            {
                case 15:
                    textLevel.text = "1";
                    break;
                case 30:
                    textLevel.text = "2";
                    break;
                case 45:
                    textLevel.text = "3";
                    break;
                case 60:
                    textLevel.text = "4";
                    break;
                case 75:
                    textLevel.text = "5";
                    break;
                case 90:
                    textLevel.text = "6";
                    break;
                case 105:
                    textLevel.text = "7";
                    break;
                case 120:
                    textLevel.text = "8";
                    break;
            }
        }

        protected override void OnHide()
        {
            base.OnHide();
            // The edited data is dispatched before the highlight is cleared, so the next opening
            // starts with no swatch lit until SetColor finds a match.
            _uiEventCenter.DispatchEvent(new GameEditEvent.TextBlockEditEvent("text_block_edit_complete", _blockData));
            if (lastPageId != -1)
            {
                pagesDic[lastPageId].OnlyChangeState(false);
                lastPageId = -1;
            }
        }

        private int CheckInputCount(string _text)
        {
            int wideCount = 0;
            int narrowCount = 0;
            for (int i = 0; i < _text.Length; i++)
            {
                if (_text[i] > 127)
                    wideCount++;
                else
                    narrowCount++;
            }

            return wideCount * 2 + narrowCount;
        }

        private char OnValidateInput(string text, int charIndex, char addedChar)
        {
            //中文两个字符，其他一个字符
            currentCount = CheckInputCount(text);
            if (currentCount < maxNum - 1)
            {
                return addedChar;
            }

            if (currentCount == maxNum - 1)
            {
                //大于127为汉字
                if (addedChar <= 127)
                {
                    return addedChar;
                }

                return (char) 0;
            }

            return (char) 0;
        }

        public override void SetObjectData(IPanelEditableObject objectEditable)
        {
            base.SetObjectData(objectEditable);
            // The as cast leaves _blockData null when the edit data is of another type.
            _blockData = _editData as TextBlockData;
        }

        public override ObjectType[] GetObjectTypes()
        {
            // Both the TextBlock and BottomTextBlock object kinds map to this panel.
            return new ObjectType[] {ObjectType.TextBlock, ObjectType.BottomTextBlock};
        }
    }
}
