/*
 * Describes a musical key and derives shifted keys: OffSet wraps a shift into 0–11 and asks
 * DataLogic for the default key at that index, while CaclOffSet gives the raw difference between
 * two keys.
 */
using System;

namespace NoteBoardLibrary
{
    public class MusicKeyInfo
    {
        public MusicKeys Key { get; set; }
        public MusicKeyType Type { get; set; }
        public PitchNames Pitch { get; set; }
        /// <summary>
        /// 调名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 是否为调名的默认
        /// </summary>
        public bool IsDefault { get; set; }

        public MusicKeyInfo()
        {
            Key = MusicKeys.C;
            Type = MusicKeyType.Sharp;
        }

        public MusicKeyInfo(MusicKeys key, MusicKeyType type, PitchNames pitch, string name, bool isDefault)
        {
            Key = key;
            Type = type;
            Pitch = pitch;
            Name = name;
            IsDefault = isDefault;
        }

        public MusicKeyInfo(MusicKeyInfo keyInfo)
        {
            Key = keyInfo.Key;
            Type = keyInfo.Type;
            Pitch = keyInfo.Pitch;
            Name = keyInfo.Name;
            IsDefault = keyInfo.IsDefault;
        }

        /// <summary>
        /// 根据偏移量获取新Key
        /// </summary>
        /// <param name="offsetKeys"></param>
        /// <returns></returns>
        /// <exception cref="System.Exception"></exception>
        public MusicKeyInfo OffSet(int offsetKeys)
        {
            // Zero returns this same instance, not a copy, so changes to the result affect the
            // original.
            if (offsetKeys == 0) { return this; }

            // Example: (int)Key 10 plus 3 gives 13 % 12 = 1; the C# remainder keeps the sign, so 2
            // plus -5 gives -3, which the next step turns into 9.
            int offsetKey = ((int)Key + offsetKeys) % 12;

            if (offsetKey < 0)
                offsetKey = 12 + offsetKey;

            var logic = new DataLogic();
            var r = logic.GetDefaultKey(offsetKey);
            // The DataLogic instance is created per call and aborted before its result is checked.
            logic.Abort();
            if (r.IsSuccess)
                return r.KeyInfo;
            else
                throw new Exception(r.Message);
        }

        /// <summary>
        /// Not wrapped: Key 1 minus Key 10 gives -9, which OffSet later wraps to the same index as
        /// +3.
        /// </summary>
        public int CaclOffSet(MusicKeyInfo keyInfo)
        {
            return (int)Key - (int)keyInfo.Key;
        }
    }
}
