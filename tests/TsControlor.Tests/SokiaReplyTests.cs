/*
 * Checks how CMD_SokiaNet reads turn replies: both replies end the turn, one leaving the result OK
 * and the other setting No_Target_Found through the ref parameter.
 */
using TsControlor.CMD;
using Xunit;

namespace TsControlor.Tests
{
    public class SokiaReplyTests
    {
        [Fact]
        public void TurnReply_E465IsTheDocumentedSuccessAndE575NoTarget()
        {
            var cmd = new CMD_SokiaNet();
            var er = ExecuteResult.OK;
            Assert.True(cmd.IsFinishTurning("*E465", ref er));
            Assert.Equal(ExecuteResult.OK, er);
            Assert.True(cmd.IsFinishTurning("*E575,", ref er));
            Assert.Equal(ExecuteResult.No_Target_Found, er);
        }
    }
}
