/*
 * A node pairs a title with a selection flag, and the list is an observable collection of nodes.
 * The list derives a count of selected nodes and a text form of them. Both are recomputed on every
 * access by scanning Items, so they reflect IsSelected changes even though nodes raise no
 * notifications.
 */
using System.Collections.ObjectModel;

namespace SolteRex
{
    public class ComboWithCheckboxesNode
    {
        public string Title { get; set; }
        public bool IsSelected { get; set; }
        public ComboWithCheckboxesNode(string name, bool isSelected)
        {
            this.Title = name;
            this.IsSelected = isSelected;
        }
    }


    public class ComboWithCheckboxesNodeList : ObservableCollection<ComboWithCheckboxesNode>
    {
        /// <summary>
        /// Counts nodes whose IsSelected is true; an empty list gives 0.
        /// </summary>
        public uint AmountChecked
        {
            get
            {
                uint result = 0;
                foreach (ComboWithCheckboxesNode item in Items)
                {
                    if (item.IsSelected)
                    {
                        result++;
                    }
                }
                return result;
            }
        }


        /// <summary>
        /// Joins selected titles in list order with commas and no spaces. For example, X selected,
        /// Y not and Z selected give "X,Z". With nothing selected, the result is an empty string.
        /// </summary>
        public override string ToString()
        {
            string str = "";
            foreach (ComboWithCheckboxesNode item in Items)
            {
                if (item.IsSelected)
                {
                    if (str != "")
                    {
                        str += ",";
                    }
                    str += item.Title;
                }
            }
            return str;
        }
    }

}
