using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Xunit;

namespace BigBox.Tests
{
    public class FlowNavigationTests
    {
        [Fact]
        public void StepsWrapRowsStopAndPagesClamp()
        {
            // Left and right wrap at the ends, except while held on a list that is not continuous.
            Assert.Equal(4, FlowNavigation.Step(0, 5, -1, true));
            Assert.Equal(0, FlowNavigation.Step(4, 5, 1, true));
            Assert.Equal(4, FlowNavigation.Step(4, 5, 1, false));
            Assert.Equal(2, FlowNavigation.Step(1, 5, 1, false));
            Assert.Equal(0, FlowNavigation.Step(3, 0, 1, true));

            // Rows of 4 over 10 items: down from the second row ends on the last item, never wraps.
            Assert.Equal(5, FlowNavigation.Row(1, 10, 4, 1));
            Assert.Equal(9, FlowNavigation.Row(6, 10, 4, 1));
            Assert.Equal(9, FlowNavigation.Row(9, 10, 4, 1));
            Assert.Equal(2, FlowNavigation.Row(2, 10, 4, -1));
            Assert.Equal(3, FlowNavigation.Row(7, 10, 4, -1));

            // Pages stop at the first and last items.
            Assert.Equal(9, FlowNavigation.Page(7, 10, 5));
            Assert.Equal(0, FlowNavigation.Page(3, 10, -5));
            Assert.Equal(6, FlowNavigation.Page(1, 10, 5));
        }
    }
}
