using System.Windows.Forms;
using MesaAdmin;
using Xunit;

namespace Torlaro.Tests
{
    public class UserListSortTests
    {
        private static ListViewItem User(string login, string name)
        {
            return new ListViewItem(new[] { login, name });
        }

        [Fact]
        public void SortsTheClickedColumnIgnoringCaseAndTurnsForDescending()
        {
            var sorter = new StringColumnSorter { SortColumn = 1, Order = SortOrder.Ascending };
            ListViewItem bob = User("a", "bob"), Carl = User("b", "Carl");

            Assert.True(sorter.Compare(bob, Carl) < 0);
            sorter.Order = SortOrder.Descending;
            Assert.True(sorter.Compare(bob, Carl) > 0);
            sorter.Order = SortOrder.None;
            Assert.Equal(0, sorter.Compare(bob, Carl));
        }
    }
}
