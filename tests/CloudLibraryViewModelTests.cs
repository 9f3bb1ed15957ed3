/*
 * Tests the cloud library view model against a local HTTP server that serves a three-entry JSON
 * list. They cover listing the entries, the load error for an unreachable address, and seeding and
 * storing search strings through the facade. They also cover how OpenSession publishes
 * DownloadNewSession, either at once or through a confirmation dialog, depending on application
 * version, the comment setting and the signed-in user. Each test gets its own EventAggregator,
 * whose DownloadNewSession handler collects payloads in _downloads. The close callback counts into
 * _closed. Open builds the view model and blocks until loading has finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.UI.App.WpfUI.Common;
using Brimerel.MIP.UI.SessionBrowserModule.ViewModels;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace SessionBrowser.Tests
{
    public class CloudLibraryViewModelTests
    {
        /// <summary>
        /// Internal so the open-session tests can serve the same list. Two entries share productId
        /// 374 with different instruments, and the third has productId 51 and an empty instrument.
        /// Each url is relative and is joined to the server address, so "files/dna.skax" becomes
        /// Url + "/files/dna.skax".
        /// </summary>
        internal const string CloudList = @"[
            { ""name"": ""ELISA kinetic"", ""url"": ""files/elisa.skax"", ""publishedDate"": ""2024-05-01T10:00:00Z"", ""productId"": 374, ""instrument"": ""Varioskan LUX"", ""technologies"": ""Photometry"", ""tags"": ""96 Kinetic"" },
            { ""name"": ""DNA quantification"", ""url"": ""files/dna.skax"", ""publishedDate"": ""2024-06-01T10:00:00Z"", ""productId"": 51, ""instrument"": """", ""technologies"": ""Fluorescence"", ""tags"": ""DNA"" },
            { ""name"": ""Luminescence assay"", ""url"": ""files/lum.skax"", ""publishedDate"": ""2024-07-01T10:00:00Z"", ""productId"": 374, ""instrument"": ""Luminoskan"", ""technologies"": ""Luminescence"", ""tags"": ""384"" }
        ]";

        /// <summary>
        /// xUnit builds a new class instance for each test, so every test starts with its own
        /// aggregator and empty collectors.
        /// </summary>
        private readonly EventAggregator _events = new EventAggregator();
        private readonly List<DownloadNewSessionPayload> _downloads = new List<DownloadNewSessionPayload>();
        private int _closed;

        public CloudLibraryViewModelTests()
        {
            // Assertions made straight after OpenSession rely on this handler having run inside
            // the publish call.
            _events.GetEvent<DownloadNewSession>().Subscribe(p => _downloads.Add(p));
        }

        // As SessionBrowserModule.GetView builds it, from the facade factory the shell hands in.
        private CloudLibraryViewModel Open(string cloudUrl, ApplicationVersion version = ApplicationVersion.Standard, bool commentRequired = false,
                                           User user = null, ISessionBrowserFacade facade = null)
        {
            // Passing a facade lets two view models share stored search strings. SettingsFacade
            // carries the cloud address and whether a comment is required, and a null user means
            // nobody is signed in.
            var factory = new FacadeFactory(facade ?? new SessionBrowserFacade(), new SettingsFacade(cloudUrl, commentRequired), new LoginFacade(user));
            // The close callback only counts calls, so tests can assert how often the view asked
            // to close.
            var viewModel = new CloudLibraryViewModel(factory.GetSessionBrowserFacade() as ISessionBrowserFacade, factory.GetSettingsFacade(""), () => _closed++,
                                                      _events, version, null, factory.GetLoginFacade());
            // Loading runs asynchronously, so this polls for up to 10 seconds and fails with
            // TimeoutException rather than hanging.
            CloudServer.WaitUntil(() => !viewModel.IsLoading);
            return viewModel;
        }

        [Fact]
        public void ListsTheServedFiles()
        {
            using (var server = new CloudServer(CloudList))
            {
                var viewModel = Open(server.Url);

                // Entries keep the order in which the server listed them.
                Assert.False(viewModel.IsLoadError);
                Assert.Equal(new[] { "ELISA kinetic", "DNA quantification", "Luminescence assay" }, viewModel.CloudSessions.Select(s => s.Name));
                Assert.Equal(3, viewModel.FoundSessionsCount);
                Assert.Equal("Varioskan LUX", viewModel.CloudSessions[0].Instrument);
            }
        }

        [Fact]
        public void UnreachableListSetsLoadError()
        {
            // The fetch fails, IsLoading still ends, and so Open returns with the error flag set
            // and nothing found.
            var viewModel = Open(CloudServer.UnreachableUrl());

            Assert.True(viewModel.IsLoadError);
            Assert.Equal(0, viewModel.FoundSessionsCount);
        }

        [Fact]
        public async Task SearchStringsAreSeededOnceThenReadBackAddedAndRemoved()
        {
            var facade = new SessionBrowserFacade();
            using var server = new CloudServer(CloudList);
            var first = Open(server.Url, facade: facade);
            // Search strings can arrive after loading ends, so they get their own wait.
            CloudServer.WaitUntil(() => first.SearchStrings != null && first.SearchStrings.Count > 0);

            // The first open seeds 19 predefined strings and records in the facade that seeding
            // has happened.
            Assert.Equal(19, first.SearchStrings.Count);
            Assert.True(await facade.GetIsPredefinedCloudSearchStringsSet());
            Assert.Equal(first.SearchStrings, await facade.GetCloudSearchStrings());

            first.AddCloudSearchString("ELISA");
            // AddCloudSearchString appends to the end and RemoveCloudSearchStringAt(0) drops the
            // first entry. Both changes are written straight to the facade, as the read-back below
            // shows.
            first.RemoveCloudSearchStringAt(0);
            var stored = (await facade.GetCloudSearchStrings()).ToList();
            Assert.Equal("ELISA", stored.Last());
            Assert.DoesNotContain("Varioskan LUX", stored);

            // The seeding flag is already set, so this second view model must show the stored,
            // edited list rather than a fresh seed of 19.
            var second = Open(server.Url, facade: facade);
            CloudServer.WaitUntil(() => second.SearchStrings != null && second.SearchStrings.Count > 0);
            Assert.Equal(stored, second.SearchStrings);
        }

        [Fact]
        public void OpenOutsideDdeDownloadsAtOnceAndCloses()
        {
            using (var server = new CloudServer(CloudList))
            {
                var viewModel = Open(server.Url);

                // In the standard version there is no dialog. The download is published at once
                // with no user and the view closes once.
                viewModel.OpenSession(viewModel.CloudSessions[1].Session);

                var download = Assert.Single(_downloads);
                Assert.Equal(server.Url + "/files/dna.skax", download.Url);
                Assert.Null(download.DownloadedBy);
                Assert.Null(viewModel.DownloadSessionActionConfirmationDialog);
                Assert.Equal(1, _closed);
            }
        }

        [Fact]
        public void OpenInDdeWithCommentRequiredAsksForAMessageThenDownloadsWithUserAndMessage()
        {
            var user = new User { Id = Guid.NewGuid(), DomainName = "LAB\\anna" };
            using (var server = new CloudServer(CloudList))
            {
                // DDE with comment required and a signed-in user.
                var viewModel = Open(server.Url, ApplicationVersion.DDE, true, user);

                viewModel.OpenSession(viewModel.CloudSessions[0].Session);

                var dialog = viewModel.DownloadSessionActionConfirmationDialog;
                Assert.True(dialog.IsOpen);
                Assert.Equal("Confirm Download", dialog.Title);
                Assert.Equal("Do you want to download 'ELISA kinetic' session from Cloud Library?", dialog.QuestionText);
                Assert.False(dialog.AcceptCommand.CanExecute(null));
                // Execute honours CanExecute: with an empty message nothing is published.
                dialog.AcceptCommand.Execute(null);
                Assert.Empty(_downloads);

                dialog.UserMessage = "For the kinetic run";
                Assert.True(dialog.AcceptCommand.CanExecute(null));
                // The accepted payload carries the signed-in user and the typed message, the
                // dialog closes, and then the view closes.
                dialog.AcceptCommand.Execute(null);

                var download = Assert.Single(_downloads);
                Assert.Equal(server.Url + "/files/elisa.skax", download.Url);
                Assert.Same(user, download.DownloadedBy);
                Assert.Equal("For the kinetic run", download.Msg);
                Assert.False(dialog.IsOpen);
                Assert.Equal(1, _closed);
            }
        }

        [Fact]
        public void OpenInDdeWithoutCommentSignsInBeforeDownloading()
        {
            var user = new User { Id = Guid.NewGuid(), DomainName = "LAB\\anna" };
            using (var server = new CloudServer(CloudList))
            {
                // DDE without a required comment skips the dialog and downloads as the signed-in
                // user.
                var signedIn = Open(server.Url, ApplicationVersion.DDE, false, user);
                signedIn.OpenSession(signedIn.CloudSessions[0].Session);

                Assert.Null(signedIn.DownloadSessionActionConfirmationDialog);
                Assert.Same(user, Assert.Single(_downloads).DownloadedBy);

                // With nobody signed in, OpenSession publishes nothing but still closes the view,
                // which takes _closed from 1 to 2.
                var nobody = Open(server.Url, ApplicationVersion.DDE, false, null);
                nobody.OpenSession(nobody.CloudSessions[0].Session);

                Assert.Single(_downloads);
                Assert.Equal(2, _closed);
            }
        }
    }
}
