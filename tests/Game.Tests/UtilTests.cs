/*
 * Tests the UgcCore.Utils helpers, some directly and some through game code that uses them: time
 * formatting, input filtering, name checks, checksums, ids, directory copying and sprite creation.
 */
using System.IO;
using Script.UILogic.Account;
using UgcCore.Enums;
using UgcCore.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The utilities of UgcCore.Utils, through a caller of the game where one runs on its own.</summary>
    [Collection("Player")]
    public class UtilTests
    {
        [Theory]
        [InlineData(95500, "01:35")]
        [InlineData(3725000, "01:02:05")]
        public void AudioDurationIsFormattedFromMilliseconds(int length, string shown)
        {
            // 95500 ms is 95 s, shown as 01:35; 3725000 ms is 3725 s, which has an hour and so
            // gets three fields.
            Assert.Equal(shown, new AudioSavedInfo { Length = length }.GetTimeFormatString());
            // Given seconds, this format keeps counting minutes past 60: 3725 s becomes 62:05.
            Assert.Equal("62:05", TimeUtil.GetMinuteTimeFormat(3725));
        }

        [Fact]
        public void AccountFieldDropsForbiddenCharacters()
        {
            Apps.Reset();
            var go = new GameObject("account", typeof(RectTransform));
            InputField field = go.AddComponent<InputField>();
            go.AddComponent<ValidateInput>().validateType = ValidateInput.Type.Account;
            // The emoji is dropped while the letters, digit and underscore stay.
            field.TypeAndSubmit("ab\U0001F600c_1");
            Assert.Equal("abc_1", field.text);
        }

        [Theory]
        [InlineData("user_01", true, 7)]
        [InlineData("用户ab", false, 6)]
        [InlineData("a b", false, 3)]
        public void UserNamesAndTheirLength(string name, bool match, int length)
        {
            Assert.Equal(match, AccountUtil.IsUserNameMatch(name));
            // Each of the two CJK characters counts as 2, so "用户ab" has length 6.
            Assert.Equal(length, AccountUtil.GetStringLength(name));
        }

        [Fact]
        public void ChecksumsAndIds()
        {
            // These are the standard CRC-32 check value for "123456789" and the standard MD5
            // digest of "abc".
            Assert.Equal(0xCBF43926u, CRC32.GetCRC32("123456789"));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", SystemUtil.GetMD5(System.Text.Encoding.ASCII.GetBytes("abc")));
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "abc");
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", file.GetMD5HashFromFile());
            long first = IDGenerator.GetId(), second = IDGenerator.GetId();
            // Two ids taken in a row increase.
            Assert.True(second > first);
        }

        [Fact]
        public void CopyDirectoryCopiesTheTree()
        {
            string source = Host.NewDataFolder(), target = Path.Combine(Host.NewDataFolder(), "copy");
            Directory.CreateDirectory(Path.Combine(source, "a", "b"));
            File.WriteAllText(Path.Combine(source, "a", "b", "f.txt"), "x");
            SystemUtil.CopyDirectory(source, target);
            Assert.Equal("x", File.ReadAllText(Path.Combine(target, "a", "b", "f.txt")));
        }

        [Fact]
        public void SpriteFromPictureBytesHasThePictureSize()
        {
            byte[] png = new Texture2D(3, 2).EncodeToPNG();
            // The sprite keeps the picture's own 3 x 2 size, not the 300 x 300 passed in.
            Sprite sprite = ImageUtil.CreateSprite(png, 300, 300);
            Assert.Equal(3, sprite.texture.width);
            Assert.Equal(new Rect(0, 0, 3, 2), sprite.rect);
        }
    }
}
