/*
 * Compares Test objects by their difficulty label, ranked by its position in a fixed list. When
 * used to sort, the easiest labels come first and the hardest last.
 */
using System.Collections;
using System.Collections.Generic;

namespace MySimpleTest.Common
{
    internal class SortTest : System.Collections.Generic.IComparer<Test>
    {
        #region IComparer<Test> Members

        /// <summary>
        /// Labels run from hardest to easiest: very hard, hard, moderate, easy, very easy.
        /// </summary>
        private static string[] difficlut = { "很难", "难", "适中", "简单", "很简单" };

        public int Compare(Test x, Test y)
        {
            int ix = 0, iy = 0;
            for (int i = 0; i < difficlut.Length; i++)
            {
                // A label not found in the list keeps index 0, so it ranks the same as the hardest
                // label.
                if (difficlut[i].Equals(x.difficlut))
                {
                    ix = i;
                    break;
                }
            }
            for (int i = 0; i < difficlut.Length; i++)
            {
                if (difficlut[i].Equals(y.difficlut))
                {
                    iy = i;
                    break;
                }
            }

            if (ix == iy)
            {
                return 0;
            }
            else if (ix >= iy)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }

        #endregion
    }
}
