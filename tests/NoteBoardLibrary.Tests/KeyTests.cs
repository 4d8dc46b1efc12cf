using System.Linq;
using Xunit;

namespace NoteBoardLibrary.Tests
{
    /// <summary>
    /// The key dictionary in database.db, read through DataLogic and MusicKeyInfo.
    /// </summary>
    public class KeyTests
    {
        private static T WithLogic<T>(System.Func<DataLogic, T> query)
        {
            var logic = new DataLogic();
            try { return query(logic); }
            finally { logic.Abort(); }
        }

        [Fact]
        public void MatchKeyFindsKeyWrittenWithSpacesAndCapitals()
        {
            var r = WithLogic(l => l.MatchKey("  Db "));
            Assert.True(r.IsSuccess, r.Message);
            Assert.Equal(MusicKeys.CSharp, r.KeyInfo.Key);
            Assert.Equal(MusicKeyType.MarkDown, r.KeyInfo.Type);
            Assert.Equal(PitchNames.D, r.KeyInfo.Pitch);
            Assert.Equal("bD", r.KeyInfo.Name);
            Assert.False(r.KeyInfo.IsDefault);

            var miss = WithLogic(l => l.MatchKey("H"));
            Assert.False(miss.IsSuccess);
            Assert.Equal("未找到匹配项", miss.Message);
        }

        [Fact]
        public void GetDefaultKeyNamesEachSemitoneAsKeyToString()
        {
            for (int keyId = 0; keyId < 12; keyId++)
            {
                var r = WithLogic(l => l.GetDefaultKey(keyId));
                Assert.True(r.IsSuccess, r.Message);
                Assert.True(r.KeyInfo.IsDefault);
                Assert.Equal(MusicKeyConverter.KeyToString(r.KeyInfo), r.KeyInfo.Name);
            }
        }

        [Fact]
        public void GetAllKeyNamesListsEveryKeyWithOneDefaultEach()
        {
            var r = WithLogic(l => l.GetAllKeyNames());
            Assert.True(r.IsSuccess, r.Message);
            Assert.Contains(r.ResultList, k => k.Name == "bG" && k.Key == MusicKeys.FSharp && k.Type == MusicKeyType.MarkDown && !k.IsDefault);
            Assert.Equal(Enumerable.Range(0, 12), r.ResultList.Where(k => k.IsDefault).Select(k => (int)k.Key).OrderBy(k => k));
        }

        [Theory]
        [InlineData("##C", "D")]
        [InlineData("bbB", "A")]
        public void GetDoubleMarkConvertNameResolvesDoubledSigns(string name, string expected)
        {
            var r = WithLogic(l => l.GetDoubleMarkConvertName(name));
            Assert.True(r.IsSuccess, r.Message);
            Assert.Equal(expected, r.Name);
        }

        [Fact]
        public void GetDoubleMarkConvertNameRejectsBadFormat()
        {
            var r = WithLogic(l => l.GetDoubleMarkConvertName("#C"));
            Assert.False(r.IsSuccess);
            Assert.Equal("格式错误", r.Message);
        }

        [Theory]
        [InlineData("#F", new[] { "#F", "#Gm", "#Am", "B", "#C", "#Dm", "#E" })]
        [InlineData("bG", new[] { "bG", "bAm", "bBm", "bC", "bD", "bEm", "F" })]
        public void GetMusicalScaleSpellsDegreesOnSuccessiveLetters(string key, string[] expected)
        {
            var r = WithLogic(l => l.GetMusicalScale(l.MatchKey(key).KeyInfo));
            Assert.True(r.IsSuccess, r.Message);
            Assert.Equal(expected, r.Names);
        }

        [Fact]
        public void GetMusicalScaleFailsForKeyThatCannotBeSpelled()
        {
            var r = WithLogic(l => l.GetMusicalScale(l.MatchKey("#D").KeyInfo));
            Assert.False(r.IsSuccess);
        }

        [Fact]
        public void OffSetWrapsAcrossTheOctave()
        {
            var b = WithLogic(l => l.GetDefaultKey((int)MusicKeys.B)).KeyInfo;
            var c = WithLogic(l => l.GetDefaultKey((int)MusicKeys.C)).KeyInfo;
            Assert.Equal("#C", b.OffSet(2).Name);
            Assert.Equal("B", c.OffSet(-1).Name);
            Assert.Same(c, c.OffSet(0));
            Assert.Equal(-11, c.CaclOffSet(b));
        }
    }
}
