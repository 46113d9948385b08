/*
 * Holds a channel id and name, which ToString writes as "id:name".
 */
using System;

namespace Script.LoginPlatform
{
    public class ChannelData
    {
        public int Id;
        public string Name;

        public override string ToString()
        {
            return Id + ":" + Name;
        }

        /// <summary>
        /// Takes the text before the first colon as Id and the next part as Name, so "3:abc" gives
        /// 3 and "abc". Any failure is rethrown with the original message.
        /// </summary>
        public void Parse(string channelString)
        {
            try
            {
                string[] strs = channelString.Split(':');
                Id = int.Parse(strs[0]);
                Name = strs[1];
            }
            catch (Exception ex)
            {
                throw new Exception("parse channel file error:" + ex.Message);
            }
        }
    }
}
