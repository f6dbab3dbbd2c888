/*
 * Exercises AltaNix and TalviRen WinForms pieces with no one at the keyboard: the crash dialog,
 * the saved window place, the dark theme, arrow-key number nudging, Ctrl+A and the direction pad.
 * Most tests fire events by calling a control's protected On... method through Raise, and they
 * read designer-made private controls through Field, so a renamed method or field breaks them.
 * Modal dialogs are closed by ShowAndPress, whose timer must be started before ShowDialog blocks.
 * The Ctrl+A test needs real key input on an X11 display, and the settings test writes a file
 * under the temp folder and deletes it at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AltaNix;
using AltaNix.Forms;
using TalviRen.Config;
using TalviRen.UserControls;
using Xunit;

namespace TalviRen.Tests
{
    public class AltaNixTests
    {
        /// <summary>
        /// Finds a non-public instance method by name and invokes it with the one argument, so a
        /// protected handler such as OnKeyDown raises its event as a real user action would. If no
        /// such method exists, GetMethod gives null and the Invoke call throws
        /// NullReferenceException; an overloaded name throws AmbiguousMatchException.
        /// </summary>
        private static void Raise(Control control, string method, EventArgs args)
        {
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { args });
        }

        /// <summary>
        /// Bound straight from libX11, so this only works where the forms run on an X11 display.
        /// </summary>
        [DllImport("libX11")]
        private static extern int XSetInputFocus(IntPtr display, IntPtr window, int revertTo, IntPtr time);

        /// <summary>
        /// Reads a private instance field, such as a designer-made button, and casts it to T; a
        /// wrong name fails with NullReferenceException and a wrong type with InvalidCastException.
        /// </summary>
        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>
        /// ShowDialog blocks and runs its own message loop, so the WinForms timer has to be started
        /// first: its Tick then runs inside that loop about 100 ms later. It stops itself so it
        /// clicks only once, and the dialog result set by that click is returned. If the clicked
        /// button does not close the form, ShowDialog never returns and the test hangs.
        /// </summary>
        private static DialogResult ShowAndPress(CrashReportForm form, string buttonName)
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => { timer.Stop(); Field<Button>(form, buttonName).PerformClick(); };
            timer.Start();
            return form.ShowDialog();
        }

        [Fact]
        public void CrashReportDialogShowsCopiesAndCloses()
        {
            var error = new InvalidOperationException("disk on fire");
            using (var form = new CrashReportForm(error))
            {
                // The report box is expected to hold the whole error.ToString() text, and the copy
                // button is expected to select all of it and put it on the clipboard.
                Assert.NotNull(Field<Panel>(form, "panel1").BackgroundImage);
                var report = Field<TextBox>(form, "textBoxErrorReport");
                Assert.Equal(error.ToString(), report.Text);
                form.Show();
                Field<Button>(form, "buttonCopyToClipboard").PerformClick();
                Assert.Equal(report.Text.Length, report.SelectionLength);
                Assert.Contains("disk on fire", Clipboard.GetText());
            }
            using (var form = new CrashReportForm(error))
            {
                // The continue button is expected to close the dialog with OK.
                Assert.Equal(DialogResult.OK, ShowAndPress(form, "buttonContinueRunning"));
            }
            using (var form = new CrashReportForm(error))
            {
                // CanContinueRunning starts true. Once it is set false, the exit button is
                // expected to give Abort and the continue button to be hidden.
                Assert.True(form.CanContinueRunning);
                form.CanContinueRunning = false;
                Assert.False(form.CanContinueRunning);
                Assert.Equal(DialogResult.Abort, ShowAndPress(form, "buttonExitProgram"));
                Assert.False(Field<Button>(form, "buttonContinueRunning").Visible);
            }
        }

        [Fact]
        public void LocationSaverRestoresAndStoresTheWindowPlace()
        {
            // A new Guid-named folder on each run keeps runs from sharing a settings file.
            var path = Path.Combine(Path.GetTempPath(), "talviren-settings-" + Guid.NewGuid().ToString("N"), "settings.txt");
            var config = new ConfigurationBase(path);
            // LocationSaver with the name "Main" is expected to use the keys Main_X and Main_Y.
            config.Set("Main_X", 40);
            config.Set("Main_Y", 30);
            config.Save();

            using (var form = new Form())
            {
                // A second ConfigurationBase on the same path makes the saver read what was saved
                // to the file, not the object above. The saver is not kept; it is expected to work
                // by hooking the form.
                new LocationSaver(form, new ConfigurationBase(path), "Main");
                Assert.Equal(FormStartPosition.Manual, form.StartPosition);
                Assert.Equal(new Point(40, 30), form.Location);
                form.Show();
                // Moving the form and then raising OnResizeEnd is expected to store the new place.
                // The rereading below, through a third instance, proves that it was written to the
                // file.
                form.Location = new Point(70, 60);
                Raise(form, "OnResizeEnd", EventArgs.Empty);
            }
            var reread = new ConfigurationBase(path);
            Assert.Equal(70, reread.Get("Main_X", int.MinValue));
            Assert.Equal(60, reread.Get("Main_Y", int.MinValue));
            Assert.Equal(-1, reread.Get("Other_X", -1));

            // An X of -50000 lies off every screen, so the saver is expected to give up on the
            // stored place and fall back to WindowsDefaultLocation.
            reread.Set("Main_X", -50000);
            reread.Save();
            using (var form = new Form())
            {
                new LocationSaver(form, new ConfigurationBase(path), "Main");
                Assert.Equal(FormStartPosition.WindowsDefaultLocation, form.StartPosition);
            }
            using (var form = new Form())
            {
                var start = form.StartPosition;
                // With no settings file, the form's own start position is expected to stay as it
                // was.
                new LocationSaver(form, new ConfigurationBase(path + ".missing"), "Main");
                Assert.Equal(start, form.StartPosition);
            }
            Directory.Delete(Path.GetDirectoryName(path), true);
        }

        [Fact]
        public void DarkThemeColoursControlsButLeavesThePadChildren()
        {
            using (var form = new Form())
            {
                var button = new Button();
                var label = new Label();
                var pad = new ucDirectionButtons();
                form.Controls.AddRange(new Control[] { button, label, pad });
                WinFormsThemer.ApplyTheme(form);
                Assert.Equal(Color.FromArgb(64, 64, 64), form.BackColor);
                Assert.Equal(Color.Maroon, button.BackColor);
                Assert.Equal(Color.White, label.ForeColor);
                Assert.Equal(Color.Maroon, pad.ButtonBackColor1);
                Assert.Equal(Color.FromArgb(128, 64, 64), pad.ButtonBackColor2);
                Assert.Equal(Color.Black, pad.ButtonBackColorStop);

                // Each pad button carries its DirectionButton in Tag. ToDictionary throws on a
                // duplicate tag, and the cast throws on a tag of another type.
                var padButtons = pad.Controls.OfType<Button>().ToDictionary(b => (DirectionButton)b.Tag);
                Assert.Equal(Color.Maroon, padButtons[DirectionButton.Up].BackColor);
                // Left gets the second colour rather than the Maroon of ordinary buttons, which
                // shows that the theme did not overwrite the pad's children.
                Assert.Equal(Color.FromArgb(128, 64, 64), padButtons[DirectionButton.Left].BackColor);
                Assert.Equal(Color.Black, padButtons[DirectionButton.Stop].BackColor);
            }
        }

        [Fact]
        public void ArrowKeysNudgeTheDigitAtTheCaret()
        {
            // With the caret at 2, between "2" and ".", Up is expected to raise the digit before
            // the caret, so "12.5 mm" becomes "13.5 mm". With the caret at 4, after "5", Down
            // makes it "13.4 mm". The callback is expected to run once per change.
            var box = new TextBox { Text = "12.5 mm" };
            int changes = 0;
            UpDownAdjust.EnableUpDownNumberAdjustment(box, () => changes++);
            box.SelectionStart = 2;
            var up = new KeyEventArgs(Keys.Up);
            Raise(box, "OnKeyDown", up);
            Assert.Equal("13.5 mm", box.Text);
            Assert.True(up.Handled);
            box.SelectionStart = 4;
            Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Down));
            Assert.Equal("13.4 mm", box.Text);
            Assert.Equal(2, changes);

            // "9" plus one carries into a new digit and becomes "10". The caret is expected to
            // move from 1 to 2 so that it stays after the ones digit.
            box.Text = "9";
            box.SelectionStart = 1;
            Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Up));
            Assert.Equal("10", box.Text);
            Assert.Equal(2, box.SelectionStart);
            // The caret after the first "1" of "100" points at the hundreds digit, so Down
            // subtracts 100 and the result is "0".
            box.Text = "100";
            box.SelectionStart = 1;
            Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Down));
            Assert.Equal("0", box.Text);
            Assert.Equal(4, changes);

            // Text with no number is expected to stay unchanged and leave the key unhandled, so
            // the TextBox's own handling still gets it, and the callback is not run.
            box.Text = "abc";
            box.SelectionStart = 1;
            var ignored = new KeyEventArgs(Keys.Up);
            Raise(box, "OnKeyDown", ignored);
            Assert.Equal("abc", box.Text);
            Assert.False(ignored.Handled);
            Assert.Equal(4, changes);
        }

        [Fact]
        public void CtrlASelectsAllAndScreenChecks()
        {
            using (var form = new Form())
            {
                // Ctrl+A has to come through real key input here, so the box sits in a shown form
                // and takes the focus.
                var box = new TextBox { Multiline = true };
                form.Controls.Add(box);
                GuiUtil.TextboxCtrlASelectAll(box);
                form.Show();
                box.AppendText("select me" + Environment.NewLine + "and me" + Environment.NewLine);
                box.Focus();
                // Without a window manager SendKeys finds no active window, so the X input focus is
                // put on the form by hand.
                var x11 = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11");
                // XplatUIX11 is Mono's X11 driver, and DisplayHandle is its private static display
                // connection; on any other WinForms backend GetType gives null and this line
                // throws.
                XSetInputFocus((IntPtr)x11.GetField("DisplayHandle", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null), form.Handle, 2, IntPtr.Zero);
                // Ctrl+A is tried with the caret in the middle and at the end of the text. Before
                // each try, Ctrl+B is expected to leave the selection empty, so only Ctrl+A
                // selects the whole text.
                foreach (var caret in new[] { 3, box.TextLength })
                {
                    box.Select(caret, 0);
                    SendKeys.SendWait("^b");
                    Assert.Equal("", box.SelectedText);
                    SendKeys.SendWait("^a");
                    Assert.Equal(box.Text, box.SelectedText);
                }
            }

            // A point 10 pixels inside the primary screen's working area is expected to count as
            // on screen, and the same far-off point as in the settings test is expected not to.
            var area = Screen.PrimaryScreen.WorkingArea;
            Assert.True(GuiUtil.IsOnScreen(area.X + 10, area.Y + 10));
            Assert.False(GuiUtil.IsOnScreen(-50000, -50000));
        }

        [Fact]
        public void DirectionPadRaisesPressAndRelease()
        {
            var pad = new ucDirectionButtons();
            var seen = new List<DirectionButton>();
            pad.DirectionChanged += (sender, direction) => seen.Add(direction);
            var buttons = pad.Controls.OfType<Button>().ToDictionary(b => (DirectionButton)b.Tag);
            // A left-button single click at (5, 5) with no wheel movement, used both for pressing
            // and for releasing.
            var press = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
            Raise(buttons[DirectionButton.Left], "OnMouseDown", press);
            Raise(buttons[DirectionButton.Left], "OnMouseUp", press);
            Raise(buttons[DirectionButton.Stop], "OnMouseDown", press);
            Assert.Equal(new[] { DirectionButton.Left, DirectionButton.None, DirectionButton.Stop }, seen.ToArray());
        }
    }
}
