/*
 * Checks Form1's start-up controls, its button layout after a resize, and that Quit ends the
 * message loop, finding buttons by their text among the form's top-level controls.
 */
using System.Linq;
using System.Windows.Forms;
using SyvaDor;
using Xunit;

// Forms shown from two test classes at once crash the test host
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyvaDor.Tests
{
    public class Form1Tests
    {
        internal static Button GetButton(Form form, string sText)
        {
            // Single throws if no button or more than one button has this text, so renaming or
            // duplicating a button fails here, and buttons nested inside containers are not found.
            return form.Controls.OfType<Button>().Single(b => b.Text == sText);
        }

        [Fact]
        public void Start_ShowsInstallAndQuitWithProgressBarHidden()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                Assert.True(GetButton(form, "Install").Visible);
                Assert.True(GetButton(form, "Quit").Visible);
                Assert.False(form.Controls.OfType<NewProgressBar>().Single().Visible);
            }
        }

        [Fact]
        public void Resize_LaysButtonsOutByNewSize()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                form.Size = new System.Drawing.Size(1000, 800);
                Button btnInstall = GetButton(form, "Install");
                // With an 800-pixel-high window the client height is smaller because of borders,
                // so Top is expected at 90% of that height, truncated; the widths use the outer
                // width, so 1000 gives 150.
                Assert.Equal((int)(form.ClientRectangle.Height * 0.9), btnInstall.Top);
                Assert.Equal((int)(form.Width * 0.15), btnInstall.Width);
                Assert.Equal((int)(form.Width * 0.15), GetButton(form, "Quit").Width);
            }
        }

        [Fact]
        public void Quit_EndsApplicationRun()
        {
            Form1 form = new Form1();
            // The click is raised from Shown so that it runs inside the message loop that
            // Application.Run starts.
            form.Shown += (sender, e) => GetButton(form, "Quit").PerformClick();
            Application.Run(form);
            // Run returns only after the form closes, so reaching this line already shows the loop
            // ended.
            Assert.False(form.Visible);
        }
    }
}
