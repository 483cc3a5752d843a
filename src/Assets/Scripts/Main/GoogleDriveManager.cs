/*
 * Backs up a local save file to a Google Drive app data folder and restores it, reporting each
 * outcome through one pending callback. A request is refused while another callback is pending;
 * otherwise the callback is stored and, if the drive client is missing or unauthorized,
 * authorization runs first and then re-enters the same request with the busy check skipped.
 * Coroutines run on Main.Instance, and each finishing path calls the stored callback once and
 * clears it, freeing the manager. The per-frame update fails a pending call when a plugin step
 * stays flagged as running too long.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class GoogleDriveManager : Manager {
    public delegate void GoogleCallBack(bool isSuccess, string message);

    /// <summary>
    /// Seconds a plugin step may stay flagged as running before _Update fails the pending call.
    /// </summary>
    private const float MAX_INIT_TIME = 5f;
    /// <summary>
    /// File name ReadFromiCloud falls back to when the requested file cannot be read.
    /// </summary>
    private const string FIRST_IOS_SAVE = "noticemesenpaifile";

    /// <summary>
    /// Records which request InitGoogleDrive resumes after authorizing; NONE resumes nothing.
    /// </summary>
    private enum NextCall{
        UPLOAD,
        DOWNLOAD,
        NONE
    }

    private GoogleDrive m_googleDrive;
    /// <summary>
    /// Callback of the request in progress; non-null means busy, and each finishing path calls it
    /// once and sets it to null.
    /// </summary>
    private GoogleCallBack m_currentCall;

    /// <summary>
    /// Drive file from the last upload, or the last .txt found for deletion; the next upload
    /// deletes it first.
    /// </summary>
    private GoogleDrive.File m_uploadedfile;

    /// <summary>
    /// While true, _Update advances m_initTimer toward the timeout.
    /// </summary>
    private bool m_isPluginRunning;
    private string m_dataPath = string.Empty;
    private NextCall m_nextCall = NextCall.NONE;
    /// <summary>
    /// Starts at twice the limit, so the timer already counts as expired; each step that sets
    /// m_isPluginRunning first resets it to 0 so the timeout is measured from there.
    /// </summary>
    private float m_initTimer = MAX_INIT_TIME * 2;

    /// <summary>
    /// Set in _Initialize; Instance returns null until then.
    /// </summary>
    private static GoogleDriveManager s_intance = null;

	public void AutoUploadDataToiCloud()
    {
    }

    // Use this to refresh token
    public void ResetGoogleDrive() {
        // With the client gone, the next upload or download runs InitGoogleDrive and authorizes
        // again.
        m_googleDrive = null;
    }

    public void UploadData(GoogleCallBack deleg)
    {
        _UploadData(deleg);
    }

    public void DownloadData(GoogleCallBack deleg)
    {
        _DownloadData(deleg);
    }

    public static GoogleDriveManager Instance
    {
        get
        {
            return s_intance;
        }
    }

    /// <summary>
    /// Expects exactly one parameter, the local save path; any other count stores the text none and
    /// logs an error.
    /// </summary>
    protected override void _Initialize(params object[] param)
    {
        s_intance = this;
        if (param == null || param.Length != 1)
        {
            m_dataPath = "none";
            Debug.LogError("No data path specified");
        }
        else
        {
            m_dataPath = param[0].ToString();
        }
    }

    /// <summary>
    /// Ready only once a data path is set, Main exists to run coroutines, and this object is the
    /// registered instance; the none fallback also counts as a set path.
    /// </summary>
    protected override bool _HasInitialized()
    {
        if (string.IsNullOrEmpty(m_dataPath))
        {
            return false;
        }

        if (Main.Instance == null)
        {
            return false;
        }

        return s_intance == this;
    }

    /// <summary>
    /// The timeout does not stop the running coroutine, it only fails and clears the callback; when
    /// InitGoogleDrive later resumes a request, it passes the now-null callback and _DownloadData
    /// or _UploadData returns at once.
    /// </summary>
    protected override void _Update(float dt)
    {
        if(m_isPluginRunning)
        {
            if (m_initTimer < MAX_INIT_TIME)
            {
                m_initTimer += dt;
            }
            else
            {
                if (m_currentCall != null)
                {
                    m_currentCall(false, "Connection timeout");
                    m_currentCall = null;
                    m_isPluginRunning = false;
                }
            }
        }
    }

    /// <summary>
    /// A second request is rejected while one is pending unless isSelfCall is true, which
    /// InitGoogleDrive passes when resuming the same request after authorizing. A null callback
    /// makes the call do nothing.
    /// </summary>
    private void _DownloadData(GoogleCallBack deleg, bool isSelfCall = false)
    {
        if (deleg == null)
        {
            return;
        }

        if (m_currentCall != null && !isSelfCall)
        {
            deleg(false, "Previous Call is not yet done");
            Debug.LogError("Previous Call is not yet done");
            return;
        }

        m_currentCall = deleg;
        m_nextCall = NextCall.NONE;
        // Without an authorized client the download is deferred: m_nextCall records it and
        // InitGoogleDrive calls back into this method.
        if (m_googleDrive == null || !m_googleDrive.IsAuthorized)
        {
            m_nextCall = NextCall.DOWNLOAD;
            Main.Instance.StartCoroutine(InitGoogleDrive());
        }
        else
        {
            Main.Instance.StartCoroutine(DownloadData());
        }
    }

    /// <summary>
    /// Same flow as _DownloadData, but it resumes as an upload.
    /// </summary>
    private void _UploadData(GoogleCallBack deleg, bool isSelfCall = false)
    {
        if (deleg == null)
        {
            return;
        }

        if (m_currentCall != null && !isSelfCall)
        {
            deleg(false, "Previous Call is not yet done");
            Debug.LogError("Previous Call is not yet done");
            return;
        }

        m_currentCall = deleg;
        m_nextCall = NextCall.NONE;

        if (m_googleDrive == null || !m_googleDrive.IsAuthorized)
        {
            m_nextCall = NextCall.UPLOAD;
            Main.Instance.StartCoroutine(InitGoogleDrive());
        }
        else
        {
            Main.Instance.StartCoroutine(UploadData());
        }
    }

    /// <summary>
    /// Checks connectivity, creates a new client and runs its Authorize coroutine to the end;
    /// authorization counts as failed when the coroutine's last yielded value is an Exception. On
    /// success the request recorded in m_nextCall is re-entered with the stored callback.
    /// </summary>
    private IEnumerator InitGoogleDrive()
    {
        yield return Main.Instance.StartCoroutine(Main.Instance.CheckIfInternetAvailable());
        if (!GameParam.IsInternetAvailable && m_currentCall != null)
        {
            m_currentCall(false, "Please check your internet connection and try again.");
            m_currentCall = null;
            yield break;
        }

        m_googleDrive = new GoogleDrive();
        m_googleDrive.ClientID = "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com";
        m_googleDrive.ClientSecret = string.Empty;

        // Restarts the timeout clock, so _Update fails the call if Authorize runs longer than
        // MAX_INIT_TIME seconds.
        m_initTimer = 0f;
        m_isPluginRunning = true;

        IEnumerator authorization = m_googleDrive.Authorize();
        yield return Main.Instance.StartCoroutine(authorization);

        m_isPluginRunning = false;

        if (authorization.Current is System.Exception)
        {
            Debug.LogWarning(authorization.Current as System.Exception);
            if (m_currentCall != null)
            {
                m_currentCall(false, (authorization.Current as System.Exception).ToString());
                m_currentCall = null;
            }
        }
        else
        {
            Debug.Log("User Account: " + m_googleDrive.UserAccount);
            switch(m_nextCall)
            {
                case NextCall.DOWNLOAD:
                    _DownloadData(m_currentCall, true);
                    break;
                case NextCall.UPLOAD:
                    _UploadData(m_currentCall, true);
                    break;
            }
        }
    }

    /// <summary>
    /// Replaces the cloud copy in three phases: delete the file remembered from this session, then
    /// list the app data folder and delete every .txt, and if none was found, list again and abort
    /// if one appears. Deletions are started without waiting for them; fixed two-second waits give
    /// them time. Last, the local save is uploaded as APP_VERSION plus ".txt", for example 12.txt
    /// for version 12, and the returned file is kept for the next upload.
    /// </summary>
    private IEnumerator UploadData()
    {
        yield return Main.Instance.StartCoroutine(Main.Instance.CheckIfInternetAvailable());
        if (!GameParam.IsInternetAvailable && m_currentCall != null)
        {
            m_currentCall(false, "Please check your internet connection and try again.");
            m_currentCall = null;
            yield break;
        }

        if (m_googleDrive == null || !m_googleDrive.IsAuthorized )
        {
            if (m_currentCall != null)
            {
                m_currentCall(false, "Google Drive not initialized/authorized");
                m_currentCall = null;
            }
            yield break;
        }

        //clears previously uploaded data
        if (m_uploadedfile != null)
        {
            Main.Instance.StartCoroutine (m_googleDrive.DeleteFile (m_uploadedfile));
			yield return new WaitForSeconds(2f) ;
            // Cleared so that the listing phase below runs.
            m_uploadedfile = null;
        }


        if (m_uploadedfile == null)
        {
            m_initTimer = 0f;
            m_isPluginRunning = true;

            IEnumerator listFiles = m_googleDrive.ListFiles(m_googleDrive.AppData);
            m_isPluginRunning = false;
            if (listFiles != null && !(listFiles.Current is System.Exception))
            {
                yield return Main.Instance.StartCoroutine(listFiles);
                System.Collections.Generic.List<GoogleDrive.File> files = GoogleDrive.GetResult<System.Collections.Generic.List<GoogleDrive.File>>(listFiles);
                if (files != null)
                {
                    foreach (GoogleDrive.File file in files)
                    {
                        if (file.Title.EndsWith(".txt"))
                        {
                            // m_uploadedfile ends as the last .txt deleted, so the next block
                            // skips its second listing.
                            m_uploadedfile = file;
                            Main.Instance.StartCoroutine(m_googleDrive.DeleteFile(m_uploadedfile));
                            yield return new WaitForSeconds(2f);
                        }
                    }
                }
            }
        }

        // Reached with a null file only when the first listing found no .txt or produced no list;
        // a .txt seen now is deleted and the upload is refused with a retry message.
        if (m_uploadedfile == null)
        {
            m_initTimer = 0f;
            m_isPluginRunning = true;

            IEnumerator listFiles = m_googleDrive.ListFiles(m_googleDrive.AppData);
            m_isPluginRunning = false;
            if (listFiles != null && !(listFiles.Current is System.Exception))
            {
                yield return Main.Instance.StartCoroutine(listFiles);
                System.Collections.Generic.List<GoogleDrive.File> files = GoogleDrive.GetResult<System.Collections.Generic.List<GoogleDrive.File>>(listFiles);
                if (files != null)
                {
                    foreach (GoogleDrive.File file in files)
                    {
                        if (file.Title.EndsWith(".txt"))
                        {
                            m_uploadedfile = file;
                            Main.Instance.StartCoroutine(m_googleDrive.DeleteFile(m_uploadedfile));

                            if (m_currentCall != null)
                            {
                                m_currentCall(false, "Unable to replace data. Please try again.");
                                m_currentCall = null;
                            }
                            yield break;
                        }
                    }
                }
            }            
        }

        // A missing local file skips the upload and puts the path in the failure message.
        byte[] saveFile = File.Exists(m_dataPath) ? File.ReadAllBytes(m_dataPath) : null;

        if (saveFile != null)
        {
            IEnumerator upload = m_googleDrive.UploadFile(GameParam.APP_VERSION.ToString()+".txt", "text/plain", m_googleDrive.AppData, saveFile);
            yield return Main.Instance.StartCoroutine(upload);
            // A null result is reported as an upload error.
            m_uploadedfile = GoogleDrive.GetResult<GoogleDrive.File>(upload);
            if(m_uploadedfile != null)
            {
                if (m_currentCall != null)
                {
                    m_currentCall(true, "Upload success!");
                    m_currentCall = null;
                }
            }
            else
            {
                if (m_currentCall != null)
                {
                    m_currentCall(false, "Upload error please try again.");
                    m_currentCall = null;
                }
            }
        }
        else
        {
            Debug.LogError("No save file could be read at: " + m_dataPath);
            if (m_currentCall != null)
            {
                m_currentCall(false, "No save file could be read at: " + m_dataPath);
                m_currentCall = null;
            }
        }

    }

    /// <summary>
    /// Restores the first .txt in the app data folder over the local save. The title before its
    /// first dot is parsed as the version that saved it, so 12.txt gives 12 and an unparsable name
    /// gives 0; a version newer than GameParam.APP_VERSION refuses the restore. files starts as an
    /// empty list, so a null listing, or one whose Current is already an Exception, ends as "No
    /// Save data found.", while a null GetResult ends as "Download error."
    /// </summary>
    private IEnumerator DownloadData()
    {
        yield return Main.Instance.StartCoroutine(Main.Instance.CheckIfInternetAvailable());
        if (!GameParam.IsInternetAvailable && m_currentCall != null)
        {
            m_currentCall(false, "Please check your internet connection and try again.");
            m_currentCall = null;
            yield break;
        }

        if (m_googleDrive == null || !m_googleDrive.IsAuthorized)
        {
            if (m_currentCall != null)
            {
                m_currentCall(false, "Google Drive not initialized/authorized");
                m_currentCall = null;
            }
            yield break;
        }

        m_initTimer = 0f;
        m_isPluginRunning = true;
        IEnumerator listFiles = m_googleDrive.ListFiles(m_googleDrive.AppData);
        System.Collections.Generic.List<GoogleDrive.File> files = new System.Collections.Generic.List<GoogleDrive.File>();
        if (listFiles != null && !(listFiles.Current is System.Exception))
        {
            yield return Main.Instance.StartCoroutine(listFiles);
            files = GoogleDrive.GetResult<System.Collections.Generic.List<GoogleDrive.File>>(listFiles);
        }
        m_isPluginRunning = false;
        
        if (files != null && files.Count > 0)
        {
            foreach (GoogleDrive.File file in files)
            {
                if (file.Title.EndsWith(".txt"))
                {
                    // Titles reaching here end in .txt, so a dot exists and Substring stops at the
                    // first one; 1.2.txt gives 1.
                    string stringA = file.Title.Substring(0,file.Title.IndexOf("."));
                    int version = 0;
                    int.TryParse(stringA, out version);

                    if(version > GameParam.APP_VERSION)
                    {
                        if (m_currentCall != null)
                        {
                            m_currentCall(false, "Update this app to the latest version before restoring data.");
                            m_currentCall = null;    
                        }
                        yield break;
                    }

                    Debug.Log("downloading: " + file.Title);

                    IEnumerator download = m_googleDrive.DownloadFile(file);
                    yield return Main.Instance.StartCoroutine(download);
                    byte[] data = GoogleDrive.GetResult<byte[]>(download);

                    try
                    {

                        // The previous save is held in memory so a failed write can restore it;
                        // with no previous file the backup is null.
                        byte[] backup = File.Exists(m_dataPath) ? File.ReadAllBytes(m_dataPath) : null;

                        File.Delete(m_dataPath);

                        try
                        {
                            // If this throws, the backup is written back and the failure is
                            // reported, which clears the callback and keeps the success report
                            // below from firing.
                            File.WriteAllBytes(m_dataPath, data);
                        }
                        catch (System.Exception e)
                        {
                            File.WriteAllBytes(m_dataPath, backup);
                            if (m_currentCall != null)
                            {
                                m_currentCall(false, e.GetBaseException().ToString());
                                m_currentCall = null;
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        if (m_currentCall != null)
                        {
                            m_currentCall(false, e.GetBaseException().ToString());
                            m_currentCall = null;
                        }
                    }
                    // A callback still pending here means neither write path failed, so this is
                    // the success report.
                    if (m_currentCall != null)
                    {
                        m_currentCall(true, "Download success!");
                        m_currentCall = null;
                    }

                    // Only the first .txt is restored; the check below then finds the callback
                    // already cleared.
                    break;
                }
            }
            // Reached with a pending callback when files were listed but none ended in .txt.
            if (m_currentCall != null)
            {
                m_currentCall(false, "No Save data found.");
                m_currentCall = null;
                yield break;
            }
        }
        if (m_currentCall != null)
        {
            // Tells an empty listing apart from a null result from GetResult.
            if(files != null && files.Count == 0)
            {
                m_currentCall(false, "No Save data found.");
                m_currentCall = null;
            }
            else
            {
                m_currentCall(false, "Download error.");
                m_currentCall = null;
            }
        }
    }

    /// <summary>
    /// Writes the whole local save under fileName through JCloudDocument, checks the operation once
    /// per frame until it finishes, then waits one more second before reporting the result through
    /// the pending callback.
    /// </summary>
    private IEnumerator WriteToiCloud(string fileName)
    {
        byte[] saveFile = File.ReadAllBytes(m_dataPath);
        JCloudDocumentOperation operation = JCloudDocument.FileWriteAllBytes(fileName, saveFile);
        while (!operation.finished)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1f);

        if (operation.success)
        {
            if (m_currentCall != null)
            {
                m_currentCall(true, "Place to iCloud success!");
                m_currentCall = null;
            }
        }
        else
        {
            if (m_currentCall != null)
            {
                m_currentCall(false, "Placing to iCloud error please try again.");
                m_currentCall = null;
            }
        }
    }

    /// <summary>
    /// Reads fileName through JCloudDocument, checking it each frame, and on success applies the
    /// same version check and backup-then-overwrite steps as DownloadData. Here the whole fileName
    /// is parsed as the version, so a name that is not a plain number gives 0. When reading fails,
    /// it tries FIRST_IOS_SAVE once more and reports an error only if that read fails too.
    /// </summary>
    private IEnumerator ReadFromiCloud(string fileName)
    {
        JCloudDocumentOperation operation = JCloudDocument.FileReadAllBytes(fileName);
        while (!operation.finished)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1f);

        if (operation.success)
        {
            int version = 0;
            int.TryParse(fileName, out version);
            if (version > GameParam.APP_VERSION)
            {
                m_currentCall(false, "Update this app to the latest version before restoring data.");
                m_currentCall = null;             
                yield break;
            }

            byte[] data = operation.result as byte[];

            try
            {

                byte[] backup = File.ReadAllBytes(m_dataPath);

                File.Delete(m_dataPath);

                try
                {

                    File.WriteAllBytes(m_dataPath, data);
                }
                catch (System.Exception e)
                {
                    Debug.Log(e);
                    File.WriteAllBytes(m_dataPath, backup);

                    if (m_currentCall != null)
                    {
                        m_currentCall(false, "Retrieve from iCloud error.");
                        m_currentCall = null;
                    }
                }

            }
            catch (System.Exception e)
            {
                Debug.Log(e);
                if (m_currentCall != null)
                {
                    m_currentCall(false, "Retrieve from iCloud error.");
                    m_currentCall = null;
                }
            }
            if (m_currentCall != null)
            {
                m_currentCall(true, "Retrieve from iCloud success!");
                m_currentCall = null;
            }
        }
        else
        {
            // Comparing with FIRST_IOS_SAVE limits the fallback to a single retry.
            if (fileName != FIRST_IOS_SAVE)
            {
                Main.Instance.StartCoroutine(ReadFromiCloud(FIRST_IOS_SAVE));
            }
            else
            {
                m_currentCall(false, "Retrieve from iCloud error.");
                m_currentCall = null;
            }
        }
    }
}
