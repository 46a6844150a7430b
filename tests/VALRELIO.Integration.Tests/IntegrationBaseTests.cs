/*
 * Checks the shared integration helpers and the facade factories: URL building, argument checks,
 * script header and comment lines, filling of multilingual aliases, and GSql execution. Each fact
 * calls the static members directly and compares them with literal values, so these strings fix
 * the exact output format. The GSql fact reads the list of statements recorded for the default
 * data access before and after each call, so it relies on that list showing later calls.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Xunit;

using VALRELIO.Integration.Common;
using VALRELIO.Runtime.DataService;
using VALRELIO.Runtime.Metadata.Model;

namespace VALRELIO.Integration.Tests
{
    public class IntegrationBaseTests
    {
        [Fact]
        public void CombineUrl_KeepsOrAddsTheSchemeAndAddsThePort()
        {
            // A bare host gets the http scheme and the port appended.
            Assert.Equal("http://localhost:8080", IntegrationBase.CombineUrl("localhost", 8080));
            // A scheme given in any letter case comes back in lower case, and port 0 leaves the
            // port out.
            Assert.Equal("http://localhost", IntegrationBase.CombineUrl("HTTP://localhost", 0));
            Assert.Equal("https://portal.local:443", IntegrationBase.CombineUrl("Https://portal.local", 443));
            // A blank host yields an empty string rather than an exception.
            Assert.Equal(string.Empty, IntegrationBase.CombineUrl(" ", 80));
        }

        [Fact]
        public void Constructors_CheckTheAddressAndTheIdRange()
        {
            // Blank or empty addresses throw ArgumentNullException, and so does the id range 0 to
            // 0 for the module tree factory.
            Assert.Throws<ArgumentNullException>(() => AuthFacade.GetService(" ", 80));
            Assert.Throws<ArgumentNullException>(() => PortalFacade.GetService("", 80, 1, 100));
            Assert.Throws<ArgumentNullException>(() => ModuleTreeFacade.GetService(0, 0));
            // A minimum equal to the maximum is rejected as out of range, as is a minimum above it
            // (200 over 100).
            Assert.Throws<ArgumentOutOfRangeException>(() => DataDictFacade.GetService(100, 100));
            Assert.Throws<ArgumentOutOfRangeException>(() => DataDictFacade.GetService("localhost", 80, 200, 100));
        }

        [Fact]
        public void ScriptHeaderAndComment_NameTheTableAndTheComment()
        {
            StringBuilder builder = new StringBuilder();
            IntegrationBase.CreateScriptHeader(builder, "T_MODULE_TREE");
            IntegrationBase.CreateScriptComment(builder, "模块树");

            string[] lines = builder.ToString().Split(Environment.NewLine);
            // Only the prefix is compared, so whatever follows the Script Date label is not
            // checked.
            Assert.StartsWith("/****** Object:  Table [dbo].[T_MODULE_TREE]    Script Date: ", lines[0]);
            // The comment text is framed by a run of dashes on each side.
            Assert.Equal("--------------------模块树--------------------", lines[1]);
        }

        [Fact]
        public void CompletionMultilingualField_FillsBlankValuesWithTheName()
        {
            CultureInfo english = new CultureInfo("en-US");
            CultureInfo chinese = new CultureInfo("zh-CN");
            MultilingualField alias = new MultilingualField();
            alias.SetValue(chinese, "订单");
            // A whitespace value counts as blank, so completion replaces the English value with
            // the name and leaves the Chinese value as it is.
            alias.SetValue(english, " ");

            IMultilingualField completed = IntegrationBase.CompletionMultilingualField(alias, "Order", new[] { english, chinese });

            Assert.Equal("Order", completed.GetValue(english));
            Assert.Equal("订单", completed.GetValue(chinese));
            // With a null alias and a null culture list, the result still returns the name for the
            // current culture.
            Assert.Equal("Order", IntegrationBase.CompletionMultilingualField(null, "Order", null).GetValue(CultureInfo.CurrentCulture));
            // The name is required: an empty name throws even when an alias is given.
            Assert.Throws<ArgumentNullException>(() => IntegrationBase.CompletionMultilingualField(alias, "", null));
        }

        [Fact]
        public void ExecuteGSql_CommitsOnDefault_RollsBackAndThrowsOnFailure()
        {
            // This list is read live after each call, so it shows what the default data access
            // committed.
            var executed = GSqlDataAccessFactory.GetExecuted("default");

            IntegrationBase.ExecuteGSql("DELETE FROM T_MODULE_TREE WHERE F_ID = 1;");
            Assert.Equal("DELETE FROM T_MODULE_TREE WHERE F_ID = 1;", executed.Last());

            // The count is taken before the failing call so that the next check can prove the
            // empty script left nothing recorded.
            int before = executed.Count;
            // An empty script raises a plain Exception whose message starts with a fixed prefix.
            Exception error = Assert.Throws<Exception>(() => IntegrationBase.ExecuteGSql(""));
            Assert.StartsWith("执行GSql脚本出错", error.Message);
            Assert.Equal(before, executed.Count);
        }
    }
}
