/*
 * Static text helpers: byte-length measurement, truncation by a weight in which characters above
 * 127 count as two, the pixel width of a UI Text, and splitting of comma-separated "name:value"
 * tag strings. The tag helpers split on ',' and then on ':', keeping either the first or the
 * second ':' part. The two My variants walk the entries from last to first, so their output is
 * reversed; GetHotTagTexts keeps the input order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Util
{
    public class UtilString
    {
        /// <summary>
        /// 获取字母的字符长度
        /// </summary>
        /// <param name="_text"></param>
        /// <returns></returns>
        public static int GetLength(string _text)
        {
            // The count depends on the encoding Encoding.Default resolves to, so the same text can
            // measure differently between runtimes; null input throws.
            return System.Text.Encoding.Default.GetBytes(_text).Length;
        }

        /// <summary>
        /// 需要截取字符长度
        /// </summary>
        /// <param name="_text"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string Substring(string _text, int length)
        {
            int lent = 0;
            for (int i = 0; i < _text.Length; i++)
            {
                if (_text[i] > 127)
                {
                    lent += 2;
                }
                else
                {
                    lent++;
                }
                // The character that brings the count to length is excluded: "abcd" with length 3
                // reaches 3 at i=2 and returns "ab"; even "abc" is cut to "ab", and length 0 or
                // less returns "".
                if (lent >= length)
                {
                    return _text.Substring(0, i);
                }
            }
            return _text;
        }

        /// <summary>
        /// 需要截取字符长度
        /// </summary>
        /// <param name="_text"></param>
        /// <param name="length"></param>
        /// <param name="additional"></param>
        /// <returns></returns>
        public static string Substring(string _text, int length, string additional)
        {
            int lent = 0;
            for (int i = 0; i < _text.Length; i++)
            {
                if (_text[i] > 127)
                {
                    lent += 2;
                }
                else
                {
                    lent++;
                }
                if (lent >= length)
                {
                    // The suffix is added only when the text is cut; text that never reaches
                    // length comes back unchanged, without it.
                    return _text.Substring(0, i) + additional;
                }
            }
            return _text;
        }


        public static float CalculateTextLength(Text text)
        {
            // Glyphs must be in the font texture at this size and style before GetCharacterInfo
            // can return their metrics.
            text.font.RequestCharactersInTexture(text.text, text.fontSize, text.fontStyle);
            CharacterInfo characterInfoTemp;

            float length = 0;
            for (int i = 0; i < text.text.Length; i++)
            {
                text.font.GetCharacterInfo(text.text[i], out characterInfoTemp, text.fontSize);
                // Sums each glyph's horizontal advance in pixels; for example, three glyphs of
                // advance 10 give 30.
                length += characterInfoTemp.advance;
            }


            return length;
        }
        public static string[] GetMyTagTexts(string text)
        {
            List<string> list = new List<string>();
            if (!string.IsNullOrEmpty(text))
            {
                string[] texts = text.Split(',');
                if (texts != null)
                {
                    for (int i = texts.Length - 1; i >= 0; i--)
                    {
                        string[] ctext = texts[i].Split(':');
                        // For example, "a:1,b:2" yields ["b","a"]; empty entries such as those
                        // produced by ",," are skipped because their first part is empty.
                        if (ctext != null && ctext.Length >= 1 && !string.IsNullOrEmpty(ctext[0]))
                        {
                            list.Add(ctext[0]);
                        }
                    }
                }
            }
            return list.ToArray();
        }
        
        public static string[] GetMyTagPoint(string text)
        {
            List<string> list = new List<string>();
            if (!string.IsNullOrEmpty(text))
            {
                string[] texts = text.Split(',');
                if (texts != null)
                {
                    for (int i = texts.Length - 1; i >= 0; i--)
                    {
                        string[] ctext = texts[i].Split(':');
                        // Entries without a ':' are skipped, so "a:1,b" yields ["1"]; only the
                        // text between the first and second ':' is kept.
                        if (ctext != null && ctext.Length > 1 && !string.IsNullOrEmpty(ctext[1]))
                        {
                            list.Add(ctext[1]);
                        }
                    }
                }
            }
            return list.ToArray();
        }
        
        public static string[] GetHotTagTexts(string text)
        {
            List<string> list = new List<string>();
            if (!string.IsNullOrEmpty(text))
            {
                string[] texts = text.Split(',');
                if (texts != null)
                {
                    // Same filtering as GetMyTagTexts but in input order: "a:1,b:2" yields
                    // ["a","b"].
                    for (int i = 0; i < texts.Length; i++)
                    {
                        string[] ctext = texts[i].Split(':');
                        if (ctext != null && ctext.Length >= 1 && !string.IsNullOrEmpty(ctext[0]))
                        {
                            list.Add(ctext[0]);
                        }
                    }
                }
            }
            return list.ToArray();
        }

    }
}
