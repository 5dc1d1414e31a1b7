/*
 * Maps integers to characters by their position in a string. A reverse table indexed by character
 * code maps characters back to that position, or to -1.
 */
using System.Collections.Generic;

namespace TelveVo.Licensor.Utility
{
    internal class CharMap
    {
        private readonly string encodeMap;
        private int[] decodeMap;

        public CharMap(string encodeMap)
        {
            this.encodeMap = encodeMap;
            List<int> dmap = new List<int>();

            for (int index = 0; index < encodeMap.Length; index++)
            {
                int character = encodeMap[index];
                // Pads the table with -1 up to this character's code, so its size is the highest
                // code plus one. A repeated character keeps its last position.
                while ( character >= dmap.Count )
                {
                    dmap.Add(-1);
                }
                dmap[character] = index;
            }

            decodeMap = dmap.ToArray();
        }

        public char Encode(int index)
        {
            return this.encodeMap[index];
        }

        public int Decode(char character)
        {
            int charCode = character;
            if (charCode >= decodeMap.Length)
            {
                return -1;
            }

            return decodeMap[charCode];
        }
    }
}
