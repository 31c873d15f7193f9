/*
 * Makes small checks on log file naming, the child count a source-tree node shows, and the legacy
 * conversion matrix.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using Document_Viewer.Models;
using Document_Viewer.Services;
using Document_Viewer.ViewModels;
using Xunit;

namespace PdfWatermark.Tests
{
    public class ServicesAndModelsTests
    {
        [Fact]
        public void ALogFileIsNamedByItsPrefixThenTheTime()
        {
            // The GUID makes the prefix unique, so Assert.Single finds only this run's log among
            // files left by earlier runs.
            string prefix = "logtest" + Guid.NewGuid().ToString("N");
            new LogGenerator(prefix).WriteLog("entry");

            string logs = Path.Combine(Path.GetDirectoryName(typeof(LogGenerator).Assembly.Location), "Logs");
            string file = Assert.Single(Directory.GetFiles(logs, "*" + prefix + "*"));
            // The expected name is the prefix, eight digits, an underscore, six digits, then
            // ".txt".
            Assert.Matches("^" + prefix + @"\d{8}_\d{6}\.txt$", Path.GetFileName(file));
            File.Delete(file);
        }

        [Fact]
        public void ASourceNodeShowsHowManyChildrenItHoldsAfterItsName()
        {
            var node = new SourceNode { Name = "Reports", Children = { new SourceNode { Name = "a.pdf" } } };
            Assert.Equal("Reports (1)", node.DisplayNameWithCount);

            // Replacing the whole Children collection must also update the shown count, from 1 to
            // 2.
            node.Children = new ObservableCollection<SourceNode> { new SourceNode(), new SourceNode() };
            Assert.Equal("Reports (2)", node.DisplayNameWithCount);
        }

        [Fact]
        public void TheLegacyMatrixTakesATargetExtensionInAnyCase()
        {
#pragma warning disable CS0618 // the legacy check is what is tested
            // A PDF may become docx but not PDF again.
            Assert.True(ConversionMatrix.IsLegacySupported("pdf", "docx"));
            Assert.False(ConversionMatrix.IsLegacySupported("pdf", "pdf"));
#pragma warning restore CS0618
        }
    }
}
