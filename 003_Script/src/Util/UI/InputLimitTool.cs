/*
 * Limits an InputField by a weighted length in which characters from 0x4E00 to 0x9FA5 count as two
 * and all others count as one. OnValidateInput matches the InputField.onValidateInput signature.
 * It returns the typed character to accept it, or '\0' to reject it, by comparing the current
 * text's weighted length with the constructor's limit. At or past the limit, a character is
 * accepted only when the selection it will replace weighs more than it does.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Util.UI
{
    public class InputLimitTool
    {
        private InputField m_InputField;
        int m_limit = 0;


        public InputLimitTool(InputField inputField, int limitLenght)
        {
            m_InputField = inputField;
            m_limit = limitLenght;
        }

        public char OnValidateInput(string text, int charIndex, char addedChar)
        {
            int nameLenght = CheckString(text); //默认输入的字符长度

            // With a limit of 10: a weighted length of 8 accepts anything; a length of 9 accepts
            // only a weight-one character; a length of 10 or more goes to the selection check.
            if (nameLenght < m_limit - 1) //允许输入的长度
            {
                return addedChar; //输出输入的字符
            }
            else if (nameLenght == m_limit - 1) //已经输入一半
            {
                //判断当前输入是否为中文
                if (!isChinese(addedChar)) //不是中文
                {
                    return addedChar; //输出输入的字符
                }
                else //是中文，一个中文两个字符
                {
                    return '\0'; //输出空字符
                }
            }
            else //字符长度已经超长
            {
                // For example, with two ASCII letters selected (weight 2), a character in the
                // range (weight 2) is rejected, but a letter (weight 1) is accepted.
                if ((CheckString(OnSelectedString()) > CheckString(addedChar.ToString()))) //选中字符的长度大于当前输入的字符长度
                {
                    return addedChar; //输出输入的字符
                }

                return '\0'; //输出空字符               
            }
        }

        //获取选中字符
        private string OnSelectedString()
        {
            if (m_InputField.selectionAnchorPosition == m_InputField.caretPosition) //没有选中字符
            {
                return ""; //返回空字符
            }
            else
            {
                int firstChar = m_InputField.selectionAnchorPosition; //选中字符的起始位置
                int nextChar = m_InputField.caretPosition; //选中字符的结束位置

                // The anchor and the caret can be in either order, so they are swapped to give a
                // start index and a non-negative length.
                if (firstChar > nextChar)
                {
                    int tampChar = firstChar;
                    firstChar = nextChar;
                    nextChar = tampChar;
                }

                return m_InputField.text.Substring(firstChar, nextChar - firstChar); //返回选中的字符
            }
        }

        /// <summary>
        /// 检测一个字母是否是中文
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public bool isChinese(char c)
        {
            // A character counts as Chinese only inside this inclusive range; punctuation and
            // other CJK blocks count as one.
            if (c >= 0x4E00 && c <= 0x9FA5)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 检测一个字符串的字节数
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public int CheckString(string str)
        {
            char[] ch = str.ToCharArray();
            int lenght = 0;

            //逐字判断，如果不是中文则＋1,如果是中文则＋2
            if (str != null)
            {
                for (int i = 0; i < ch.Length; i++)
                {
                    if (isChinese(ch[i]))
                    {
                        // For example, "ab" plus one character in the range weighs 4.
                        lenght += 2;
                    }
                    else
                    {
                        lenght += 1;
                    }
                }
            }

            return lenght;
        }
    }
}
