// Example host for the WinForms library (001 ColorPicker, 007 LorriBex): one form with each
// control family, and the colour dialog opened over it once the form shows.
// Usage: ControlsExample.exe [--close-after SECONDS]   (closes itself, for smoke starts)
using System;
using System.Drawing;
using System.Windows.Forms;
using ColorPicker;
using LorriBex;
using LorriBex.PaintSubControls;

namespace ControlsExample
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            int at = Array.IndexOf(args, "--close-after");
            // Without the flag, or with no value after it, this is 0 and the form stays open. A
            // value that is not a number makes int.Parse throw.
            int closeAfter = at >= 0 && at + 1 < args.Length ? int.Parse(args[at + 1]) : 0;
            Application.EnableVisualStyles();
            Form form = BuildForm();
            ColorPickerDialog dialog = new ColorPickerDialog(true);
            dialog.SelectedColour = Color.Red;
            bool closing = false;
            // The dialog opens from Shown so that it sits modal over a form that is already
            // visible.
            form.Shown += delegate
            {
                if (dialog.ShowDialog(form) == DialogResult.OK)
                    form.Text = "LorriBex controls - picked " + dialog.SelectedColour;
                // The timer may have fired while the dialog was open. It only ended the dialog, so
                // the form is closed here once ShowDialog returns.
                if (closing)
                    form.Close();
            };
            if (closeAfter > 0)
            {
                // A WinForms Timer ticks on the UI thread, so the handler can touch the form and
                // the dialog directly. For example, 5 seconds gives 5000 ms.
                Timer timer = new Timer { Interval = closeAfter * 1000 };
                timer.Tick += delegate
                {
                    // The timer is stopped first so the close happens once.
                    timer.Stop();
                    closing = true;
                    if (dialog.Visible)
                        dialog.DialogResult = DialogResult.Cancel;
                    else
                        form.Close();
                };
                timer.Start();
            }
            Application.Run(form);
            Console.WriteLine("ControlsExample closed; colour " + dialog.SelectedColour);
            return 0;
        }

        static Form BuildForm()
        {
            Form form = new Form { Text = "LorriBex controls", ClientSize = new Size(1180, 760), BackColor = Color.FromArgb(120, 120, 120) };
            FlowLayoutPanel flow = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
            form.Controls.Add(flow);

            // Buttons in a radio group, one of them with a hover popup
            ZuRoundButtonGroup group = new ZuRoundButtonGroup { Size = new Size(420, 130) };
            Control[] buttons = { new ZuToolBtnBlue(), new ZuToolBtnGreen(), new ZuToolBtnRed(), new ZuOutlineToolBtn(), new ZuOKBtn(), new ZuCancelBtn(), new ZuStepForwardBtn() };
            for (int n = 0; n < buttons.Length; n++)
            {
                // Buttons are placed five to a row, 80 px apart, with rows 62 px apart: the sixth
                // button (n = 5) lands at (5, 67).
                buttons[n].Location = new Point(5 + (n % 5) * 80, 5 + (n / 5) * 62);
                ((ZuRoundButton)buttons[n]).Value = n;
                group.Controls.Add(buttons[n]);
            }
            flow.Controls.Add(group);
            new HoverBoxCutJoinTimeline((ZuRoundButton)buttons[3], form);

            // Panels and backgrounds
            ZuScrollBox scroll = new ZuScrollBox { Size = new Size(160, 130) };
            scroll.ContentPanel.Controls.Add(new Label { Text = "ZuScrollBox content", AutoSize = true });
            flow.Controls.Add(scroll);
            flow.Controls.Add(new ZuEffectsPanel { Size = new Size(120, 130) });
            flow.Controls.Add(new ZuBeveledPanel { Size = new Size(120, 130) });
            flow.Controls.Add(new ZuGreyBox());
            flow.Controls.Add(new ZuHLine { Width = 150 });
            flow.Controls.Add(new plPlayButtonsHolder());

            // Tab containers and tool palettes
            flow.Controls.Add(new LorriBex.WinForms.ZuTabCtrl());
            flow.Controls.Add(new Zu3TabCtrl());
            ZuPaintControls paint = new ZuPaintControls();
            flow.Controls.Add(paint);
            paint.InitHoverBoxes(form);
            ZuBlueScreenControls chroma = new ZuBlueScreenControls();
            flow.Controls.Add(chroma);
            chroma.InitHoverBoxes(form);
            flow.Controls.Add(new ZuCaptureHomeCtrls());
            flow.Controls.Add(new ZuSelectionTools2());
            flow.Controls.Add(new ZuZoomControl());

            // Colour choice, eyedropper and image list
            flow.Controls.Add(new ColourPicker { Size = new Size(220, 130) });
            flow.Controls.Add(new ZuDualColorSelector { Size = new Size(300, 60) });
            flow.Controls.Add(new ZuEyeDropper());
            ZuMultiColumnImageListBox list = new ZuMultiColumnImageListBox { Size = new Size(200, 130), ItemWidth = 40, ItemHeight = 40 };
            foreach (Color c in new[] { Color.Red, Color.Green, Color.Blue, Color.Orange, Color.Purple })
            {
                Bitmap bmp = new Bitmap(32, 32);
                using (Graphics g = Graphics.FromImage(bmp)) g.Clear(c);
                list.AddItem(bmp, c.Name);
            }
            flow.Controls.Add(list);
            return form;
        }
    }
}
