using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SearchSchema.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void StartShowsProductAndVersionInTitle()
        {
            using (mainForm form = new mainForm())
            {
                form.Show();
                Assert.Equal("Search for keyword in DB Schema - SearchSchema v1.0 ", form.Text);
            }
        }
    }
}
