/*
 * Keeps an ordered list of try-count choices, each pairing a byte count with display text, and
 * maps between a choice's position and its count. Add numbers items from the current list size, so
 * indexes follow insertion order until Clear empties the list. Both lookups scan linearly and
 * return the first match.
 */
#region;
using System;
using System.Collections.Generic;
#endregion;

namespace SolteRex
{
    #region MirevelRecognitionTryItem;
    public class MirevelRcdTryItem
    {
        public int Index;
        public byte Count;
        public string Text;

        /// <summary>
        /// Returns the text so that list controls display the label.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
    }
    #endregion;

    #region MirevelRecognitionTryTable;
    public class MirevelRcdTryTable
    {
        #region Fields;
        private List<MirevelRcdTryItem> _items;
        public List<MirevelRcdTryItem> Items
        {
            get { return _items; }
            set { _items = value; }
        }
        #endregion;

        #region Constructor;
        public MirevelRcdTryTable()
        {
            _items = new List<MirevelRcdTryItem>();
        }
        #endregion;

        #region Methods;
        public void Clear()
        {
            _items.Clear();
        }

        public void Add(byte count, string text)
        {
            MirevelRcdTryItem item = new MirevelRcdTryItem();
            // The index equals the list size before insertion; the third item added gets 2.
            item.Index = _items.Count;
            item.Count = count;
            item.Text = text;
            _items.Add(item);
        }

        /// <summary>
        /// An unknown index returns 0, which looks the same as an item whose count is 0.
        /// </summary>
        public byte IndexToCount(int index)
        {
            foreach (MirevelRcdTryItem item in Items)
            {
                if (item.Index != index)
                    continue;
                return item.Count;
            }
            return 0;
        }

        /// <summary>
        /// With duplicate counts, the first item's index wins; no match gives -1.
        /// </summary>
        public int CountToIndex(byte count)
        {
            foreach (MirevelRcdTryItem item in Items)
            {
                if (item.Count != count)
                    continue;
                return item.Index;
            }
            return -1;
        }
        #endregion;
    }
    #endregion;
}
