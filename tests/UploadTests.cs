/*
 * Tests the uploader's main window by reaching into its private fields and handlers through Ui
 * helpers, covering sign-in, refusal of mismatched files, per-file reports, cancellation and
 * progress arithmetic. Each test gets a freshly shown Main and the upload engine that Main itself
 * holds, so calls on either side are visible to the other. Queue does the setup Main performs
 * before an upload and returns the result list that Main's handlers fill in. WaitForTheReport then
 * treats the add button becoming enabled again as the end of a run, and outcomes are checked in
 * the results, the engine and the shared Ui.Log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.Utils.UploadTypes;
using FreeUploaderForFacebook;
using Xunit;

namespace Tests
{
    /// <summary>Sign-in, upload, progress, cancel and results, through Main's handlers on the engine stand-in.</summary>
    public class UploadTests : IDisposable
    {
        private readonly Main main;
        /// <summary>
        /// Read from Main's private uploadEngine field rather than created here, so a logout, close
        /// or item deletion made through it changes what Main sees.
        /// </summary>
        private readonly UploadEngineWrapper engine;

        /// <summary>
        /// xUnit builds a new instance for each fact, so every test opens its own window.
        /// </summary>
        public UploadTests()
        {
            main = Ui.ShowMain();
            engine = (UploadEngineWrapper)Ui.Get(main, "uploadEngine");
        }

        public void Dispose()
        {
            // Cleared first so the delay set by the cancel test cannot slow later tests.
            Environment.SetEnvironmentVariable("UPLOAD_ENGINE_CHUNK_DELAY_MS", null);
            Ui.Run(() => main.Close());
            // After the window closes, a separately opened wrapper waits with a limit of 10000 for
            // uploads to complete, giving a run left by a test time to end before the next one
            // starts.
            UploadEngineWrapper idle = new UploadEngineWrapper();
            idle.Open();
            idle.WaitUploadComplete(10000);
        }

        /// <summary>What StartUploadTask does once a file's type marker matches: the files go to the engine and the upload starts.</summary>
        private List<UploadResultInfo> Queue(params string[] paths)
        {
            return Ui.Run(() =>
            {
                // The returned results list is Main's own postResults, so reports written by the
                // handlers show up in the caller's list.
                List<UploadInfo> items = (List<UploadInfo>)Ui.Get(main, "m_lstUploadInfo");
                List<UploadResultInfo> results = (List<UploadResultInfo>)Ui.Get(main, "postResults");
                // Clearing the engine and both lists keeps ids and indexes from an earlier run
                // from mixing into this one.
                engine.DeleteAllUploadItems();
                items.Clear();
                results.Clear();
                foreach (string path in paths)
                {
                    ulong id = engine.AddVideoToUploadIntoUserProfile(path, "title", "description");
                    items.Add(new UploadInfo { FileName = path, Id = id, FileSize = 1 });
                    // Each result starts as Success with an empty URL, so any other value seen
                    // later was written by Main.
                    results.Add(new UploadResultInfo { Id = id, FileName = Path.GetFileName(path), URL = "", Result = UploadResult.Success });
                }
                // The task wraps the same two lists that the handlers update.
                Ui.Set(main, "currentTask", new UploadTask(items, results, null, null, null, false, "", 0, "", ""));
                Ui.Set(main, "m_iCurrentUploadingItemIndex", 0);
                Ui.Set(main, "cancelled", false);
                // Disabling the buttons here is what WaitForTheReport later waits to see undone.
                Ui.Call(main, "EnableButtons", false);
                Ui.Call(main, "SetEngineProxy");
                engine.StartUpload();
                ((ProgressForm)Ui.Get(main, "progressForm")).ShowProgressForm(null, false);
                return results;
            });
        }

        private void WaitForTheReport()
        {
            // Polls until the add button is enabled, which happens once the report for the run is
            // shown.
            Ui.Until(() => ((Control)Ui.Get(main, "addButton")).Enabled);
        }

        [Fact]
        public void SignInAtStartAndLogOutSignOutThenInAgain()
        {
            Assert.True(engine.IsUserAuthorized());
            int before = Ui.EngineLog().Length;
            Ui.Run(() => Ui.Call(main, "logoutButton_Click", null, null));
            // A single logout click signs out and then signs in again, so the user is still
            // authorized afterwards.
            Assert.Matches("signed out\n.* signed in", Ui.EngineLog().Substring(before));
            Assert.True(engine.IsUserAuthorized());

            engine.UserLogout();
            // Activation re-reads the engine state, so a logout made directly on the engine clears
            // isLoggedIn and disables the logout button.
            Ui.Run(() => Ui.Call(main, "Main_Activated", null, null));
            Assert.False((bool)Ui.Get(main, "isLoggedIn"));
            Assert.False(((Control)Ui.Get(main, "logoutButton")).Enabled);

            // A failed engine call is logged, not thrown.
            engine.Close();
            Assert.False((bool)Ui.Run(() => Ui.Call(main, "CheckAuthorization")));
            Assert.Contains("ERROR 1172", Ui.Log.ToString());
        }

        [Fact]
        public void UploadRefusesFilesWhoseHiddenTypeMarkersDoNotMatch()
        {
            Ui.Run(() => Ui.Call(main, "AddItemToList", Ui.NewFile("beach.jpg", 10)));
            Ui.Run(() => Ui.Call(main, "uploadButton_Click", null, null));
            // The refused file never reaches the engine, is marked UnknownError, and the upload
            // button stays usable.
            Assert.Equal(0, engine.GetUploadItemsNumber());
            Assert.Equal(UploadResult.UnknownError, ((List<UploadResultInfo>)Ui.Get(main, "postResults"))[0].Result);
            Assert.True(((Control)Ui.Get(main, "uploadButton")).Enabled);
        }

        [Fact]
        public void UploadReportsEachFileWithItsLinkOrItsFailure()
        {
            // Any dialog that opens is closed at once, so the run cannot block on the report.
            Ui.Answer(dialog => dialog.Close());
            // The second path is never created, so that file fails while the first one succeeds.
            List<UploadResultInfo> results = Queue(Ui.NewFile("party.mp4", 100000), Path.Combine(Ui.Profile, "gone.mp4"));
            WaitForTheReport();
            Assert.Equal("1488" + engine.GetUploadItemFacebookId(results[0].Id), results[0].URL);
            Assert.Equal(UploadResult.UnknownError, results[1].Result);
            string log = Ui.Log.ToString();
            Assert.Contains("party.mp4: " + results[0].URL, log);
            Assert.Contains("gone.mp4: Unknown Error. Please retry to upload file.", log);
            Assert.Contains("Upload of item " + results[1].Id + " failed: system error 2, custom error 5", log);
            // A successful upload also leaves a copy in the profile, named with the item's id, an
            // underscore and the file name.
            Assert.True(File.Exists(Path.Combine(Ui.Profile, engine.GetUploadItemFacebookId(results[0].Id) + "_party.mp4")));
        }

        [Fact]
        public void CancelStopsTheEngineAndReportsTheFilesNotSentAsCancelled()
        {
            // Each chunk is slowed by 50, so the cancel click lands while the first file, 65536 *
            // 20 bytes long, is still being sent.
            Environment.SetEnvironmentVariable("UPLOAD_ENGINE_CHUNK_DELAY_MS", "50");
            ProgressForm progress = (ProgressForm)Ui.Get(main, "progressForm");
            Ui.Answer(dialog => dialog.Close());
            List<UploadResultInfo> results = Queue(Ui.NewFile("first.avi", 65536 * 20), Ui.NewFile("second.avi", 65536 * 20));
            Ui.Until(() => progress.Position > 0);
            Ui.Run(() => Ui.Find<Button>(progress, "cancel").PerformClick());
            WaitForTheReport();
            Assert.Equal(UploadResult.Cancelled, results[1].Result);
            Assert.Contains("second.avi: Cancelled. You have canceled the upload.", Ui.Log.ToString());
            engine.WaitUploadComplete(5000);
            // After cancelling, the first item is left Pending and no saved copy of it appears.
            Assert.Equal(UploadEngineDefs.UploadItemStatus.Pending, engine.GetUploadItemStatus(results[0].Id));
            Assert.Empty(Directory.GetFiles(Ui.Profile, "*_first.avi"));
            Assert.False(progress.Visible);
        }

        [Fact]
        public void ProgressIsTheShareOfAllBytesSent()
        {
            string small = Ui.NewFile("small.jpg", 100), large = Ui.NewFile("large.jpg", 300);
            engine.DeleteAllUploadItems();
            engine.SetUploadCallback(new UploadEngineDefs.FileUploadCallback());
            engine.AddPhotoToUploadIntoUserProfile(small, "", "");
            engine.StartUpload();
            // The small file is sent in full first, so its 100 bytes count as already sent.
            engine.WaitUploadComplete();
            ulong id = engine.AddPhotoToUploadIntoUserProfile(large, "", "");
            // The comment's example: (100 + 150) * 100 / 400.
            Assert.Equal(62.5f, (float)Ui.Call(main, "CalculateItemProgress", id, 50f));
            // 250 percent of the large file would give (100 + 750) * 100 / 400 = 212.5, yet the
            // expected value is 100.
            Assert.Equal(100f, (float)Ui.Call(main, "CalculateItemProgress", id, 250f));
            engine.DeleteAllUploadItems();
            // With no items in the engine, the total is 0 and the result is 0.
            Assert.Equal(0f, (float)Ui.Call(main, "CalculateItemProgress", id, 50f));
        }

        [Fact]
        public void ResultTextsAndHints()
        {
            // WebError and NetworkError share one text, and IOError falls back to the generic one.
            Assert.Equal("Connection error.", Main.UploadResultToString(UploadResult.WebError));
            Assert.Equal("Connection error.", Main.UploadResultToString(UploadResult.NetworkError));
            Assert.Equal("All retry attempts were consumed, cannot recover after network failure.", Main.UploadResultToString(UploadResult.RetryNumberExceeded));
            Assert.Equal("Unknown Error.", Main.UploadResultToString(UploadResult.IOError));
            Assert.Equal("Check the Internet Connection.", Constants.TranslateUploadResult(UploadResult.NoInternetConnect, false));
            // Setting the flag drops the hint for NoInternetConnect but keeps it for Cancelled,
            // and Success never has a hint.
            Assert.Equal("", Constants.TranslateUploadResult(UploadResult.NoInternetConnect, true));
            Assert.Equal("You have canceled the upload.", Constants.TranslateUploadResult(UploadResult.Cancelled, true));
            Assert.Equal("", Constants.TranslateUploadResult(UploadResult.Success, false));
        }
    }
}
