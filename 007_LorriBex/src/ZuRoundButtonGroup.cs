/*
 * A panel that makes its round-button children act as a single-choice group. Each added button is
 * hooked for mouse-down and value changes. Selecting a button clears Selected on every other
 * button before SelectedButtonChanged is raised. Code can also select a button directly or give
 * the buttons values from an enum. SelectedValue reports the value of the first selected button.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using IxbeRix;


namespace LorriBex
{
    public partial class ZuRoundButtonGroup : Panel
    {
        // Control constructors.

        public ZuRoundButtonGroup()
        {
            // Add the styles that you need to apply to the control.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);

            this.DoubleBuffered = true;

            InitializeComponent();
        }

        [Description("Event fires when the Value property changes")]
        [Category("Action")]
        public event EventHandler ValueChanged;
        public event EventHandler<EventArgs> SelectedButtonChanged;

        /// <summary>
        /// Only ZuRoundButton children get handlers. The base call, which raises the ControlAdded
        /// event, also runs only for them.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            ZuRoundButton btn = e.Control as ZuRoundButton;
            if (btn != null)
            {
                btn.MouseDown += new MouseEventHandler(btn_MouseDown);
                btn.MouseUp += new MouseEventHandler(btn_MouseUp);
                btn.ValuedChanged += new EventHandler(btn_ValuedChanged);
                base.OnControlAdded(e);

            }
        }
        void btn_MouseDown(object sender, MouseEventArgs e)
        {
            // Only a left press changes the selection. Pressing the button that is already
            // selected does nothing and raises no event.
            if (e.Button != MouseButtons.Left) return;
            ZuRoundButton btn = sender as ZuRoundButton;
            if (btn.Selected) return;

            // Only ZuRoundButton children take part; other controls are skipped.
            foreach (ZuRoundButton eachbtn in this.Controls.OfType<ZuRoundButton>())
            {
                if (eachbtn.Selected && eachbtn != btn)
                {
                    eachbtn.Selected = false;                    
                }
            }
            btn.Selected = true;
            // The mouse arguments are passed on as the event's EventArgs.
            if (this.SelectedButtonChanged != null)
                this.SelectedButtonChanged(this, e);
        }
        /// <summary>
        /// This selects a button from code. Unlike the mouse path, it raises SelectedButtonChanged
        /// even if the button was already selected, and it passes null arguments.
        /// </summary>
        public void SelectButton(ZuRoundButton sbtn)
        {
            foreach (ZuRoundButton btn in this.Controls.OfType<ZuRoundButton>())
            {
                if (btn.Selected && btn != sbtn)
                {
                    btn.Selected = false;
                }
            }
            sbtn.Selected = true;
            if (this.SelectedButtonChanged != null)
                this.SelectedButtonChanged(this, null);

        }


        /// <summary>
        /// When nothing subscribes to SelectedButtonChanged, this does nothing at all, so the other
        /// buttons are not deselected either.
        /// </summary>
        void btn_ValuedChanged(object sender, EventArgs e)
        {
            if (this.SelectedButtonChanged != null)
            {
                ZuRoundButton selBtnNow = sender as ZuRoundButton;
                if (selBtnNow.Selected)
                {
                    foreach (ZuRoundButton btn in this.Controls.OfType<ZuRoundButton>())
                    {
                        if (btn.Selected && btn != selBtnNow)
                        {
                            btn.Selected = false;
                        }
                    }
                }
                // This is raised whether or not the sender is selected.
                this.SelectedButtonChanged(this, e);
            }
        }
        void btn_MouseUp(object sender, MouseEventArgs e)
        {
        }
        /// <summary>
        /// Enum values are given to buttons in reverse, following Controls order. For enum values
        /// A, B, C and three buttons, the first button gets C, the second B and the third A. Extra
        /// buttons keep their values. A non-enum type leaves every button unchanged.
        /// </summary>
        public void ApplyEnum(Type enumtype)
        {
            if (!enumtype.IsEnum) return;
            Array values = Enum.GetValues(enumtype);
            int i = values.Length - 1;
            foreach (ZuRoundButton btn in this.Controls.OfType<ZuRoundButton>())
            {
                if (i >= 0)
                    btn.Value = values.GetValue(i--);
            }
        }
        public object SelectedValue
        {
            get
            {
                // If more than one button is selected, the first one in Controls order wins. If
                // none is selected, the result is null.
                foreach (ZuRoundButton btn in this.Controls.OfType<ZuRoundButton>())
                {
                    if (btn.Selected)
                    {
                        return btn.Value;
                    }
                }
                return null;
            }
        }
    }
}
