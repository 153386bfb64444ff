using System.IO;
using Unity;
using VBECS.AdminShell;
using VBECS.Common2.ClientContext;
using Xunit;

namespace VBECS.Tests.Shell
{
    public class HelpGuideTests
    {
        // F1 (005's HelpProvider) opens the environment's guide: a file shipped in the program's folder, named by its full path.
        [Fact]
        public void The_guide_that_help_opens_is_the_one_shipped_beside_the_program()
        {
            var guide = Composition.Compose(Db.Settings).Resolve<IUserContext>().VbecsEnvironment.AdminUserGuideUrl;

            Assert.True(Path.IsPathRooted(guide) && File.Exists(guide), guide);
        }
    }
}
