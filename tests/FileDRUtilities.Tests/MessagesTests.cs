/*
 * Checks two message helpers: the help link built from an article id, and text lookup by id, which
 * returns the message for a known id and throws KeyNotFoundException for an unknown one.
 */
using System.Collections.Generic;
using Utilities;
using Xunit;

namespace FileDRUtilities.Tests
{
    public class MessagesTests
    {
        [Fact]
        public void HelpUrlCarriesArticleAndVersion()
        {
            // GetHelpUrl takes only the article id, so the version in the expected link comes from
            // the library itself.
            Assert.Equal("http://help-download.example/help/UrlRedirect.html?QBURL_ID=1234&QB_VERSION=28",
                         QBUrlBundle.GetHelpUrl("1234"));
        }

        [Fact]
        public void StringsGivesMessageByIdAndThrowsOnUnknownId()
        {
            Strings strings = new Strings();

            Assert.Equal("Sorry, your company file is too large to upload.", strings.GetString("FILE_TOO_BIG"));
            Assert.Throws<KeyNotFoundException>(() => strings.GetString("NO_SUCH_ID"));
        }
    }
}
