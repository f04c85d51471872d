/*
 * Runs the start executable in a separate application domain and expects it to stop with exit code
 * 1. A callback then asks that domain's API about an unknown project, and the error text is passed
 * back as domain data. The other two tests look up registered words directly in the test's own
 * domain.
 */
using System;
using TMOS_BLL.API;
using Xunit;

namespace Measuring.Tests
{
    /// <summary>
    /// The texts the measuring side's start (T-MOS.exe) registers: the start is run in an application domain of
    /// its own (it stops at the licence check), then the API answers an unknown project there.
    /// </summary>
    public class StartTextsTests
    {
        /// <summary>
        /// This runs inside the other domain through DoCallBack, so it sees that domain's statics.
        /// A callback returns nothing, so its result crosses back only through SetData and GetData
        /// under the key "answer".
        /// </summary>
        static void AskForAnUnknownProject()
        {
            var res = BaseService.GetModel<ProjectInfoArgs>("{\"ProjectName\":\"NoSuchProject\"}", out _);
            AppDomain.CurrentDomain.SetData("answer", res.ErrorMessage);
        }

        [Fact]
        public void After_the_start_an_API_error_answer_is_a_text_not_a_key()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            var domain = AppDomain.CreateDomain("start", null, new AppDomainSetup { ApplicationBase = dir });
            try
            {
                // ExecuteAssembly returns the entry point's exit code. 1 is the same code
                // StartTests checks on the separate process.
                Assert.Equal(1, domain.ExecuteAssembly(System.IO.Path.Combine(dir, "T-MOS.exe")));
                domain.DoCallBack(AskForAnUnknownProject);
                var answer = (string)domain.GetData("answer");
                // Getting the bare key back would mean no text was registered for it.
                Assert.NotEqual("NotExistsProjectFormat", answer);
                Assert.Contains("不存在", answer);
            }
            finally
            {
                // Unloading in finally releases the domain even when an assertion above fails.
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void The_plane_and_the_tunnel_fit_have_words_of_their_own()
        {
            var texts = TsControlor.TSCSTR.Initial + TMOS_BLL.TMOSBLLCONSTR.Initial;
            Assert.Equal("平面", QuariLor.FormatHelper.GetWord("Plane"));
            Assert.Equal("管道", QuariLor.FormatHelper.GetWord("Tunnel"));
        }

        [Fact]
        public void The_study_point_not_found_texts_for_one_point_and_for_a_count_are_both_registered()
        {
            var texts = TMOS_BLL.TMOSBLLCONSTR.Initial;
            Assert.Equal("P1没有找到学习点", string.Format(QuariLor.FormatHelper.GetWord("StudyPointNotFoundFormat"), "P1"));
            Assert.Equal("(共有 P1 等3个点没有找到学习点)", string.Format(QuariLor.FormatHelper.GetWord("StudyPointNotFoundFormat2"), "P1", 3));
        }
    }
}
