using System.Drawing;
using System.Windows.Forms;
using FreeUploaderForFacebook;
using Xunit;

namespace Tests
{
    public class StartupTests
    {
        [Fact]
        public void MainIsBuiltWithItsEngineOpenedAndItsControlsLaidOut()
        {
            Main main = Ui.Run(() => new Main());
            Assert.True(((UploadEngineWrapper)Ui.Get(main, "uploadEngine")).IsOpened());
            Button add = (Button)Ui.Get(main, "addButton");
            Assert.Equal("Add...", add.Text);
            Assert.Equal(new Point(495, 10), add.Location);
            Assert.Equal("Upload", ((Button)Ui.Get(main, "cancelButton")).Text);
            Assert.Equal(new Size(600, 420), main.ClientSize);
            Ui.Run(() => main.Dispose());
        }
    }
}
