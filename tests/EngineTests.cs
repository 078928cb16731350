/*
 * Drives UploadEngineWrapper through whole uploads on the engine library under CommonLib, with a
 * fresh wrapper for each test. The constructor opens it, attaches a progress handler that appends
 * to a locked list, clears any queued items and signs in. Dispose stops and waits out a running
 * upload, drops the handler and empties the queue, so no test sees another's items or progress.
 * Uploaded copies and the engine's log land in Ui.Profile, which Ui's static constructor names
 * through an environment variable before any engine opens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FreeUploaderForFacebook;
using Xunit;
using Status = FreeUploaderForFacebook.UploadEngineDefs.UploadItemStatus;

namespace Tests
{
    /// <summary>UploadEngineWrapper on the engine stand-in.</summary>
    public class EngineTests : IDisposable
    {
        private readonly UploadEngineWrapper engine = new UploadEngineWrapper();
        private readonly List<float> progress = new List<float>();
        private UploadEngineDefs.FileUploadCallback callback;

        public EngineTests()
        {
            // This empty call forces Ui's static constructor to run, so the profile folder
            // variable is set and standard error is captured before Open runs.
            Ui.Run(() => { });
            engine.Open();
            callback.fileUploadProgressChanged += (id, percent) => { lock (progress) progress.Add(percent); };
            engine.SetUploadCallback(callback);
            // Clears items a previous test may have left, then signs in, because an upload while
            // signed out fails every item.
            engine.DeleteAllUploadItems();
            engine.UserLogin();
        }

        public void Dispose()
        {
            // Removes the chunk delay that one test sets, so later tests copy at full speed.
            Environment.SetEnvironmentVariable("UPLOAD_ENGINE_CHUNK_DELAY_MS", null);
            // Stopping and then waiting means no upload is still running when items are deleted,
            // since deleting is refused while the uploader is busy.
            engine.StopUpload();
            engine.WaitUploadComplete();
            // An empty callback detaches the handler that fills this instance's progress list.
            engine.SetUploadCallback(new UploadEngineDefs.FileUploadCallback());
            engine.DeleteAllUploadItems();
        }

        [Fact]
        public void QueuedFileIsUploadedAndReportedProcessedWithItsNetworkId()
        {
            // 200000 bytes is not a multiple of 64 KiB: three full chunks carry 196608 bytes and a
            // fourth carries the remaining 3392.
            ulong id = engine.AddPhotoToUploadIntoUserProfile(Ui.NewFile("beach.jpg", 200000), "Beach", "At noon");
            Assert.Equal(Status.Pending, engine.GetUploadItemStatus(id));
            engine.StartUpload();
            engine.WaitUploadComplete();
            Assert.Equal(Status.Processed, engine.GetUploadItemStatus(id));
            string networkId = engine.GetUploadItemFacebookId(id);
            Assert.NotEmpty(networkId);
            // The copy is named by the network id, an underscore and the source file name, and its
            // length shows every byte arrived.
            Assert.Equal(200000, new FileInfo(Path.Combine(Ui.Profile, networkId + "_beach.jpg")).Length);
            // The progress list checked next traces as 65536 × 100 / 200000 = 32.768, then 65.536,
            // then 98.304, then 100 once the last 3392 bytes are in.
            Assert.Equal(200000, engine.GetUploadItemFileSize(id));
            // Progress follows the 64 KiB chunks copied.
            Assert.Equal(new[] { 65536 * 100f / 200000, 131072 * 100f / 200000, 196608 * 100f / 200000, 100f }, progress);
        }

        [Fact]
        public void PropertiesComeBackWholeAndTypesAndStatusesAreMapped()
        {
            // The upper-case extension and the non-ASCII title check that the MIME lookup ignores
            // case and that the text comes back whole; the null description comes back as "".
            ulong video = engine.AddVideoToUploadIntoUserProfile(Ui.NewFile("clip.MP4", 10), "Trip ü", null);
            // This path is never created, so the photo is queued anyway and only fails once the
            // upload reaches it.
            ulong photo = engine.AddPhotoToUploadIntoUserProfile(Path.Combine(Ui.Profile, "missing.png"), "Lost", "d");
            // Item lengths count the terminator, which is dropped; the MIME length does not.
            Assert.Equal("Trip ü", engine.GetUploadItemTitle(video));
            Assert.Equal("", engine.GetUploadItemDescription(video));
            Assert.Equal("video/mp4", engine.GetUploadItemMime(video));
            Assert.Equal("video/mp4", engine.GetFileMimeType("a/clip.mp4"));
            // An extension with no known type gives an empty string, not an exception.
            Assert.Equal("", engine.GetFileMimeType("notes.txt"));
            Assert.Equal(UploadEngineDefs.UploadItemType.Video, engine.GetUploadItemType(video));
            Assert.Equal(UploadEngineDefs.UploadItemType.Photo, engine.GetUploadItemType(photo));
            // Index order is the order in which items were added.
            Assert.Equal(new[] { video, photo }, new[] { engine.GetUploadItemIdByIndex(0), engine.GetUploadItemIdByIndex(1) });

            engine.StartUpload();
            engine.WaitUploadComplete();
            Assert.Equal(Status.Processed, engine.GetUploadItemStatus(video));
            // Each item ends with its own status: the video succeeds even though the photo fails.
            Assert.Equal(Status.Failed, engine.GetUploadItemStatus(photo));
            UploadEngineDefs.UploadItemError error = engine.GetUploadItemError(photo);
            Assert.Equal(2u, error.systemError); // ENOENT
            Assert.Equal(5u, error.customError);
            // A failed item has no network id, and the getter returns "" rather than raising.
            Assert.Equal("", engine.GetUploadItemFacebookId(photo));
        }

        [Fact]
        public void SignedOutUploadFailsItsItems()
        {
            engine.UserLogout();
            Assert.False(engine.IsUserAuthorized());
            // Adding still works while signed out; only the upload fails.
            ulong id = engine.AddPhotoToUploadIntoUserProfile(Ui.NewFile("a.jpg", 10), "a", "");
            engine.StartUpload();
            engine.WaitUploadComplete();
            Assert.Equal(Status.Failed, engine.GetUploadItemStatus(id));
            Assert.Equal(7u, engine.GetUploadItemError(id).customError);
            // Besides the engine's custom code, the item records the network's own error code.
            Assert.Equal(190u, engine.GetUploadItemError(id).facebookError);
            // Signs back in so the engine is left in the state the constructor set up.
            engine.UserLogin();
            Assert.True(engine.IsUserAuthorized());
        }

        [Fact]
        public void StopLeavesTheFileUnsentAndWaitDeleteAndBusyWork()
        {
            // Slows each chunk so that 40 chunks of 64 KiB outlast the 50 ms wait below; Dispose
            // clears the variable again.
            Environment.SetEnvironmentVariable("UPLOAD_ENGINE_CHUNK_DELAY_MS", "30");
            ulong id = engine.AddVideoToUploadIntoUserProfile(Ui.NewFile("long.avi", 65536 * 40), "long", "");
            engine.StartUpload();
            Assert.True(engine.IsUploaderBusy());
            // A wait with a timeout raises while the upload still runs, and the code comes back in
            // SystemError.
            UploadEngineException timeout = Assert.Throws<UploadEngineException>(() => engine.WaitUploadComplete(50));
            Assert.Equal(258u, timeout.SystemError);
            // While the uploader is busy, deleting one item and deleting all are both refused.
            Assert.Throws<UploadEngineException>(() => engine.DeleteUploadItem(id));
            Assert.Throws<UploadEngineException>(() => engine.DeleteAllUploadItems());
            engine.StopUpload();
            engine.WaitUploadComplete(5000);
            Assert.False(engine.IsUploaderBusy());
            // A stopped item goes back to Pending rather than Failed, and no partial copy is left
            // in the profile.
            Assert.Equal(Status.Pending, engine.GetUploadItemStatus(id));
            Assert.Empty(Directory.GetFiles(Ui.Profile, "*_long.avi"));

            engine.DeleteUploadItem(id);
            Assert.Equal(0, engine.GetUploadItemsNumber());
            // Once deleted, the id is unknown: deleting it again, looking it up by index and
            // reading its title all raise.
            Assert.Throws<UploadEngineException>(() => engine.DeleteUploadItem(id));
            Assert.Throws<UploadEngineException>(() => engine.GetUploadItemIdByIndex(0));
            Assert.Throws<UploadEngineException>(() => engine.GetUploadItemTitle(id));
        }

        [Fact]
        public void CallsBeforeOpenAndAMissingLibraryRaiseTheirCodes()
        {
            // A wrapper that was never opened raises custom code 3 on its first call.
            Assert.Equal(3u, Assert.Throws<UploadEngineException>(() => new UploadEngineWrapper().GetUploadItemsNumber()).CustomError);
            string library = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommonLib", "FreeUploaderForFacebook.dll");
            // Moving the library aside makes Open fail. The finally block puts it back so later
            // tests find it; tests never run in parallel.
            File.Move(library, library + ".away");
            try
            {
                UploadEngineWrapper missing = new UploadEngineWrapper();
                Assert.Equal(12u, Assert.Throws<UploadEngineException>(() => missing.Open()).CustomError);
                // A failed Open leaves the wrapper unopened.
                Assert.False(missing.IsOpened());
            }
            finally
            {
                File.Move(library + ".away", library);
            }
        }
    }
}
