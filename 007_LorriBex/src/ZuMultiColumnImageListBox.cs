/*
 * A user control that lays out image items in a flow panel and tracks which of them are selected.
 * AddItem builds each item from the current size and padding settings and wires its click to
 * p_Click. Clicking an item, SelectItem and the SelectedIndex setter each set or clear Selected on
 * every item, then repaint. SelectedIndex and SelectedValue report the first selected item in
 * panel order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LorriBex
{
    public partial class ZuMultiColumnImageListBox : UserControl
    {
        public ZuMultiColumnImageListBox()
        {
            InitializeComponent();
        }

        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// Defaults to 50; a change affects only items added afterwards, because AddItem passes the
        /// value to each item when it is built.
        /// </summary>
        private int itemHeight=50;
        [System.ComponentModel.Category("Appearance")] [System.ComponentModel.Description("Item Height")]
        public int ItemHeight
        {
            get { return itemHeight; }
            set { itemHeight = value; }
        }

        private int itemWidth=50;
        [System.ComponentModel.Category("Appearance")] [System.ComponentModel.Description("Item Width")]
        public int ItemWidth
        {
            get { return itemWidth; }
            set { itemWidth = value; }
        }
        private int _itemVerticalPadding;

        public int ItemVerticalPadding
        {
            get { return _itemVerticalPadding; }
            set { _itemVerticalPadding = value; }
        }
        private int _itemHoriztonalPadding;

        public int ItemHoriztonalPadding
        {
            get { return _itemHoriztonalPadding; }
            set { _itemHoriztonalPadding = value; }
        }


        public void AddItem(Image img,object value)
        {
            // Width, height and both paddings are read once here, so existing items keep the sizes
            // they were built with.
            MultiColumImgListBoxItem PictPanel = new MultiColumImgListBoxItem(img,itemWidth,itemHeight,value,ItemHoriztonalPadding,ItemVerticalPadding);
            PictPanel.Click += new EventHandler(p_Click); 
            flpContent.Controls.Add(PictPanel);
        }

        /// <summary>
        /// Makes the clicked item the only selected one and raises SelectedIndexChanged with null
        /// event args, even when that item was already selected.
        /// </summary>
        void p_Click(object sender, EventArgs e)
        {
            MultiColumImgListBoxItem temp = (MultiColumImgListBoxItem)sender;
            foreach (MultiColumImgListBoxItem pct in flpContent.Controls)
            {
                if (pct == temp)
                {
                    pct.Selected = true;
                }
                else
                {
                    pct.Selected = false;
                }
            }
            this.Refresh();
            if (SelectedIndexChanged!=null)
            {
                SelectedIndexChanged(this, null);
            }
        }

        /// <summary>
        /// Selects by value and does not raise SelectedIndexChanged. Every item whose Value equals
        /// the argument is selected, so with values 1, 2, 1, SelectItem(1) selects items 0 and 2,
        /// and SelectedIndex then returns 0. A null argument selects only items whose Value is
        /// null.
        /// </summary>
        public void SelectItem(object value)
        {
            foreach (MultiColumImgListBoxItem pct in flpContent.Controls)
            {
                if (pct.Value!=null && value!=null)
                {
                    if (pct.Value.Equals(value))
                    {
                        pct.Selected = true;
                    }
                    else
                    {
                        pct.Selected = false;
                    }
                }
                else if(value==null && pct.Value==null)
                {
                    pct.Selected = true;
                }
                else
                {
                    pct.Selected = false;
                }
            }
            this.Refresh();
        }

        public int SelectedIndex
        {
            get
            {
                // The index is the item's position in the panel's Controls collection, which is
                // the order in which the items were added.
                for (int i = 0; i < flpContent.Controls.Count; i++)
                {
                    var p = flpContent.Controls[i] as MultiColumImgListBoxItem;
                    if (p != null)
                    {
                        if (p.Selected)
                        {
                            return i;                            
                        }
                    }
                }
                // Returned when no item is selected, including when the list is empty.
                return -1;
            }
            set 
            {
                // Every item is cleared first, so -1 simply leaves the list with nothing selected
                // and raises no event.
                foreach (MultiColumImgListBoxItem pct in flpContent.Controls)
                {
                    pct.Selected = false;
                }
                MultiColumImgListBoxItem pctToSelect = null;
                if (value != -1)
                {
                    pctToSelect = flpContent.Controls[value] as MultiColumImgListBoxItem;
                }
                if (pctToSelect != null)
                {
                    var beforeSelFlag = pctToSelect.Selected;
                    pctToSelect.Selected = true;
                    // The item was cleared by the loop above, so the event fires whenever a valid
                    // index selects an item.
                    if (!beforeSelFlag)
                    {
                        if (SelectedIndexChanged != null)
                        {
                            SelectedIndexChanged(this, null);
                        }
                    }
                }
                this.Refresh();
            }
        }

        /// <summary>
        /// Returns the Value of the first selected item, or null if none is selected; null is also
        /// returned when the selected item's Value is itself null.
        /// </summary>
        public object SelectedValue
        {
            get
            {
                foreach (MultiColumImgListBoxItem pct in flpContent.Controls)
                {
                    if (pct.Selected)
                    {
                        return pct.Value;                        
                    }
                }
                return null;
            }
        }
    }
}
