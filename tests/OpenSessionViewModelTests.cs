/*
 * Tests the open-session view model and the two confirmation dialog view models. Opening a mixed
 * selection publishes OpenSessionView for the own session and one download for the first session
 * whose XmlData holds a relative cloud path. In DDE with a required comment, that download waits
 * for the dialog. With online loading on, the cloud list is turned into a folder tree and read
 * through ChildSelector. The dialog test checks constructor arguments, the minimum message length
 * and when the cancel callback runs. Events are collected per test as in the cloud library tests.
 * Open does not wait for loading; only the folder test waits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.UI.App.WpfUI.Common;
using Brimerel.MIP.UI.App.WpfUI.Common.Models;
using Brimerel.MIP.UI.SessionBrowserModule;
using Brimerel.MIP.UI.SessionBrowserModule.ViewModels;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace SessionBrowser.Tests
{
    public class OpenSessionViewModelTests
    {
        private readonly EventAggregator _events = new EventAggregator();
        private readonly List<DownloadNewSessionPayload> _downloads = new List<DownloadNewSessionPayload>();
        private readonly List<OpenSessionViewPayload> _opened = new List<OpenSessionViewPayload>();
        private int _closed;

        public OpenSessionViewModelTests()
        {
            _events.GetEvent<DownloadNewSession>().Subscribe(p => _downloads.Add(p));
            _events.GetEvent<OpenSessionView>().Subscribe(p => _opened.Add(p));
        }

        /// <summary>
        /// The tests that pass false for loadOnlineSessions use the cloud address only as the base
        /// that download URLs are built from.
        /// </summary>
        private OpenSessionViewModel Open(string cloudUrl, bool loadOnlineSessions, ApplicationVersion version = ApplicationVersion.Standard,
                                          bool commentRequired = false, User user = null)
        {
            var factory = new FacadeFactory(new SessionBrowserFacade(), new SettingsFacade(cloudUrl, commentRequired), new LoginFacade(user));
            return new OpenSessionViewModel(null, factory.GetSessionBrowserFacade() as ISessionBrowserFacade, factory.GetSettingsFacade(""), () => _closed++,
                                            _events, version, null, loadOnlineSessions, null, factory.GetLoginFacade());
        }

        /// <summary>
        /// The first session has a user with an Id and no XmlData. The other two have an empty User
        /// and a relative cloud path in XmlData.
        /// </summary>
        private static List<Session> OwnAndTwoCloudSessions()
        {
            return new List<Session>
            {
                new Session { Name = "Own run", User = new User { Id = Guid.NewGuid() } },
                new Session { Name = "ELISA kinetic", User = new User(), XmlData = "files/elisa.skax" },
                new Session { Name = "DNA quantification", User = new User(), XmlData = "files/dna.skax" },
            };
        }

        [Fact]
        public void OpenSessionsOpensOwnSessionsAndDownloadsTheFirstCloudSession()
        {
            var sessions = OwnAndTwoCloudSessions();
            var viewModel = Open("http://127.0.0.1:9", false);

            // The own session is opened as the same instance and only the first cloud session is
            // downloaded; the second is ignored. The view then closes once.
            viewModel.OpenSessions(sessions);

            Assert.Same(sessions[0], Assert.Single(_opened).Session);
            Assert.Equal("http://127.0.0.1:9/files/elisa.skax", Assert.Single(_downloads).Url);
            Assert.Equal(1, _closed);
        }

        [Fact]
        public void OpenSessionsInDdeAsksForAMessageAboutTheFirstCloudSession()
        {
            var user = new User { Id = Guid.NewGuid(), DomainName = "LAB\\anna" };
            var viewModel = Open("http://127.0.0.1:9", false, ApplicationVersion.DDE, true, user);

            // The own session still opens at once, while the cloud download waits for the dialog.
            viewModel.OpenSessions(OwnAndTwoCloudSessions());

            Assert.Single(_opened);
            Assert.Empty(_downloads);
            var dialog = viewModel.DownloadSessionActionConfirmationDialog;
            Assert.True(dialog.IsOpen);
            Assert.Equal("Do you want to download 'ELISA kinetic' session from Cloud Library?", dialog.QuestionText);

            dialog.UserMessage = "Reference run";
            // Accepting with a message publishes the first cloud session with the signed-in user
            // and that message.
            dialog.AcceptCommand.Execute(null);

            var download = Assert.Single(_downloads);
            Assert.Equal("http://127.0.0.1:9/files/elisa.skax", download.Url);
            Assert.Same(user, download.DownloadedBy);
            Assert.Equal("Reference run", download.Msg);
        }

        [Fact]
        public void OnlineFolderGroupsTheCloudListByProductAndSplitsProduct374ByInstrument()
        {
            using (var server = new CloudServer(CloudLibraryViewModelTests.CloudList))
            {
                var viewModel = Open(server.Url, true);
                // Loading is asynchronous; one root entry appears once the list has been turned
                // into folders.
                CloudServer.WaitUntil(() => viewModel.SessionDirs.Count == 1);
                var selector = new ChildSelector();

                var online = viewModel.SessionDirs.Single();
                Assert.Equal("Sessions online", online.Name);
                Assert.True(online.IsOnline);
                var folders = selector.SelectChildren(online).Cast<DirectoryData>().ToList();
                // The two productId 374 entries are split into one folder per instrument. The
                // productId 51 entry, which has an empty instrument, falls into a folder named
                // after its product.
                Assert.Equal(new[] { "Varioskan LUX", "Luminoskan", "Product 51" }, folders.Select(f => f.Name));
                Assert.All(folders, f => Assert.True(f.IsOnline && f.IsDirectory));
                Assert.Equal(new[] { "ELISA kinetic" }, selector.SelectChildren(folders[0]).Cast<DirectoryData>().Select(s => s.Name));
                Assert.Equal(new[] { "Luminescence assay" }, selector.SelectChildren(folders[1]).Cast<DirectoryData>().Select(s => s.Name));
                Assert.Equal(new[] { "DNA quantification" }, selector.SelectChildren(folders[2]).Cast<DirectoryData>().Select(s => s.Name));
                // Anything that is not a DirectoryData has no children, and SelectChildren returns
                // null.
                Assert.Null(selector.SelectChildren("not a folder"));
            }
        }

        [Fact]
        public void ConfirmationDialogsCheckArgumentsRequireAMessageAndCancelUnlessToldNotTo()
        {
            var directories = new[] { new DirectoryData(null) { Name = "Run 1" } };
            Action<Tuple<IEnumerable<DirectoryData>, string>> none = t => { };
            // A null list throws ArgumentNullException, while an empty list or an empty or null
            // question or action text throws ArgumentException.
            Assert.Throws<ArgumentNullException>(() => new SessionActionConfirmationDialogViewModel(null, "Delete?", "Delete", true, true, none));
            Assert.Throws<ArgumentException>(() => new SessionActionConfirmationDialogViewModel(new DirectoryData[0], "Delete?", "Delete", true, true, none));
            Assert.Throws<ArgumentException>(() => new SessionActionConfirmationDialogViewModel(directories, "", "Delete", true, true, none));
            Assert.Throws<ArgumentException>(() => new SessionActionConfirmationDialogViewModel(directories, "Delete?", null, true, true, none));
            var downloads = new[] { new DownloadNewSessionPayload { Url = "u" } };
            Action<IEnumerable<DownloadNewSessionPayload>> noDownload = p => { };
            Assert.Throws<ArgumentNullException>(() => new DownloadSessionActionConfirmationDialogViewModel(null, "Download?", "Download", true, true, noDownload));
            Assert.Throws<ArgumentException>(() => new DownloadSessionActionConfirmationDialogViewModel(new DownloadNewSessionPayload[0], "Download?", "Download", true, true, noDownload));
            Assert.Throws<ArgumentException>(() => new DownloadSessionActionConfirmationDialogViewModel(downloads, null, "Download", true, true, noDownload));
            Assert.Throws<ArgumentException>(() => new DownloadSessionActionConfirmationDialogViewModel(downloads, "Download?", "", true, true, noDownload));

            Tuple<IEnumerable<DirectoryData>, string> accepted = null;
            int sessionCancels = 0;
            // MinMessageLength 3 rejects "ab" and accepts "abc". Accept hands back the same
            // directories instance together with the message.
            var sessionDialog = new SessionActionConfirmationDialogViewModel(directories, "Delete?", "Delete", true, true, t => accepted = t, t => sessionCancels++) { MinMessageLength = 3 };
            sessionDialog.UserMessage = "ab";
            Assert.False(sessionDialog.AcceptCommand.CanExecute(null));
            sessionDialog.UserMessage = "abc";
            sessionDialog.AcceptCommand.Execute(null);
            Assert.Same(directories, accepted.Item1);
            Assert.Equal("abc", accepted.Item2);
            // Passing true to CancelCommand skips the cancel callback, while false calls it once.
            sessionDialog.CancelCommand.Execute(true);
            Assert.Equal(0, sessionCancels);
            sessionDialog.CancelCommand.Execute(false);
            Assert.Equal(1, sessionCancels);
            // With the fifth argument false, accept is allowed with no message at all.
            Assert.True(new SessionActionConfirmationDialogViewModel(directories, "Delete?", "Delete", true, false, none).AcceptCommand.CanExecute(null));

            IEnumerable<DownloadNewSessionPayload> downloaded = null;
            int downloadCancels = 0;
            var downloadDialog = new DownloadSessionActionConfirmationDialogViewModel(downloads, "Download?", "Download", true, true, p => downloaded = p, p => downloadCancels++) { MinMessageLength = 3 };
            downloadDialog.UserMessage = "ab";
            Assert.False(downloadDialog.AcceptCommand.CanExecute(null));
            downloadDialog.UserMessage = "abc";
            downloadDialog.AcceptCommand.Execute(null);
            // For downloads, the accepted message is written into each payload's Msg.
            Assert.Equal("abc", Assert.Single(downloaded).Msg);
            downloadDialog.CancelCommand.Execute(true);
            Assert.Equal(0, downloadCancels);
            downloadDialog.CancelCommand.Execute(false);
            Assert.Equal(1, downloadCancels);
        }
    }
}
