/*
 * Lets the app reach user-granted storage folders through Android's document-tree access and
 * through its private files folder, for images and JSON backups. The user grants a folder through
 * a yes/no dialog followed by a folder picker. HandleActivityResult then keeps that grant across
 * restarts, and later calls search every kept folder, including subfolders, for images, model
 * exports and system backups. Writes go into a named subfolder that is created on first use, and
 * text is stored and read back as UTF-16 through the content resolver. Images picked from
 * elsewhere are shrunk and saved as JPEG under a unique name in the app's files folder, and static
 * helpers turn content and document URIs into file paths.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Support.V4.Provider;
using Java.Security.Spec;
using PritaRen.Core.Models;
using Path = System.IO.Path;
using PritaRen.UI.Dialogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Uri = Android.Net.Uri;

namespace PritaRen.UI.Common
{
    /// <summary>
    /// One instance carries the pending picker callback, so the instance that launched the picker
    /// must also receive its activity result.
    /// </summary>
    public class Storage
    {
        /// <summary>
        /// Listing matches this suffix with Contains, and RemoveSuffix strips it from the end of a
        /// name.
        /// </summary>
        public static readonly string MODEL_JSON_SUFFIX = ".mjson";
        public static readonly string SYSTEM_BACKUP_SUFFIX = ".sysjson";
        /// <summary>
        /// Request code given to the folder picker and checked by HandleActivityResult to recognise
        /// its result.
        /// </summary>
        private static readonly int INTENT_SELECT_TREE = 11087;

        /// <summary>
        /// Subfolder names that GetBackupDir looks up or creates inside a granted folder.
        /// </summary>
        private static readonly string MODEL_EXPORT_DIR = "model_exports";
        private static readonly string SYSTEM_BACKUP_DIR = "pritaren_backups";

        public Storage(Context context)
        {
            _context = context;
        }

        private Context _context;
        /// <summary>
        /// Set by LaunchSdPermissionsDialog; while it is null, HandleActivityResult ignores every
        /// result, so no grant is kept.
        /// </summary>
        private Action _onActivityResultHandler;

        public IEnumerable<Android.Net.Uri> GetPersistedUris()
        {
            // Yields every folder the app still holds a kept grant for; an empty sequence means no
            // access has been granted yet.
            return _context.ContentResolver.PersistedUriPermissions.Select(x => x.Uri);
        }

        public void SavePermissions(Uri uri)
        {
            // Keeping both read and write grants lets later calls list and create files in the
            // folder after the app restarts.
            _context.ContentResolver.TakePersistableUriPermission(
                    uri,
                     ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
        }

        /// <summary>
        /// Collects (display name, document Uri) pairs for every file under the folder that passes
        /// the predicate, which is given the file's name and MIME type.
        /// </summary>
        private List<Tuple<string, Android.Net.Uri>> ListFilesInUri(Android.Net.Uri uri, Func<string, string, bool> mimeTypeCondition)
        {
            DocumentFile root = DocumentFile.FromTreeUri(_context, uri);
            List<Tuple<string, Android.Net.Uri>> files = new List<Tuple<string, Android.Net.Uri>>();
            Traverse(root, "", files, mimeTypeCondition);
            return files;
        }

        public IEnumerable<Tuple<string, Android.Net.Uri>> ListAllImagesInSdStorage()
        {
            List<Tuple<string, Android.Net.Uri>> images = new List<Tuple<string, Android.Net.Uri>>();
            foreach (var uri in GetPersistedUris())
            {
                // Matches on the MIME type the provider reports, so the file extension is not
                // checked.
                var result = ListFilesInUri(uri, (name, type) => type.StartsWith("image/"));
                images.AddRange(result);
            }
            return images;
        }

        /// <summary>
        /// Matches on the lowercased extension, so "A.JPG" counts but ".jpeg" does not; the Uri is
        /// built from a plain path with no scheme.
        /// </summary>
        public static IEnumerable<Tuple<string, Android.Net.Uri>> ListAllImagesInLocalStorage(Context context)
        {
            List<Tuple<string, Android.Net.Uri>> images = new List<Tuple<string, Android.Net.Uri>>();

            string[] fileList = context.FileList();
            foreach (var file in fileList)
            {
                var fileExtension = Path.GetExtension(file).ToLower();
                if (fileExtension == ".jpg" || fileExtension == ".png" || fileExtension == ".bmp" || fileExtension == ".gif")
                {
                    images.Add(new Tuple<string, Android.Net.Uri>(Path.GetFileName(file), Android.Net.Uri.Parse(context.FilesDir + "/" + file)));
                }
            }
            return images;
        }

        public IEnumerable<Tuple<string, Android.Net.Uri>> ListAllModelBackups()
        {
            List<Tuple<string, Android.Net.Uri>> backups = new List<Tuple<string, Android.Net.Uri>>();
            foreach (var uri in GetPersistedUris())
            {
                // Contains rather than EndsWith, so a name such as "x.mjson.txt" also matches.
                var result = ListFilesInUri(uri, (name, type) => name.Contains(MODEL_JSON_SUFFIX));
                backups.AddRange(result);
            }
            return backups;
        }

        public IEnumerable<Tuple<string, Android.Net.Uri>> ListAllSystemBackups()
        {
            List<Tuple<string, Android.Net.Uri>> backups = new List<Tuple<string, Android.Net.Uri>>();

            foreach (var uri in GetPersistedUris())
            {
                var result = ListFilesInUri(uri, (name, type) => name.Contains(SYSTEM_BACKUP_SUFFIX));
                backups.AddRange(result);
            }
            return backups;
        }

        /// <summary>
        /// Depth-first walk into every subfolder; only bare file names are recorded, without their
        /// folder path.
        /// </summary>
        private void Traverse(DocumentFile root, string baseName, List<Tuple<string, Android.Net.Uri>> files, Func<string, string, bool> mimeTypeCondition)
        {
            foreach (DocumentFile file in root.ListFiles())
            {
                if (file.IsDirectory)
                {
                    Traverse(file, file.Name, files, mimeTypeCondition);
                }
                else if (file.IsFile && mimeTypeCondition(file.Name, file.Type))
                {
                    files.Add(
                        new Tuple<string, Android.Net.Uri>(file.Name, file.Uri));
                }
            }
        }

        internal bool HasSdPermissions()
        {
            // True only when at least one grant exists and the first kept folder still exists.
            return GetPersistedUris().Count() > 0 && SdCardExists();
        }

        /// <summary>
        /// Strips each suffix at most once, in this order: "a.mjson.txt" becomes "a.mjson" and then
        /// "a", but "a.txt.mjson" only becomes "a.txt".
        /// </summary>
        internal static string RemoveSuffix(string fileName)
        {
            if (fileName.EndsWith(".txt"))
                fileName = fileName.Substring(0, fileName.Length - 4);

            if (fileName.EndsWith(MODEL_JSON_SUFFIX))
                fileName = fileName.Substring(0, fileName.Length - MODEL_JSON_SUFFIX.Length);

            if (fileName.EndsWith(SYSTEM_BACKUP_SUFFIX))
                fileName = fileName.Substring(0, fileName.Length - SYSTEM_BACKUP_SUFFIX.Length);

            return fileName;
        }

        /// <summary>
        /// The picker opens whenever the dialog is dismissed, whichever button was pressed; the
        /// callback is stored before the dialog is shown so it is in place when the picker returns.
        /// </summary>
        internal void LaunchSdPermissionsDialog(FragmentManager fragmentManager, Action<Intent, int> startActivityForResult, Action onActivityResultHandler)
        {
            var dialog = new DialogYesNoFragment
            {
                Message = Resource.String.perm_sd_report_msg,
                YesButtonText = Resource.String.button_yes
            };
            dialog.Dismissed += (DialogResultEventArgs result) =>
            {
                startActivityForResult(
                    new Intent(Intent.ActionOpenDocumentTree),
                    INTENT_SELECT_TREE);

                UIVisibilityChangeHelper.SetDecorViewVisibility(dialog.Activity, false);
            };
            _onActivityResultHandler = onActivityResultHandler;
            dialog.Show(fragmentManager, "PermDialog");
        }

        /// <summary>
        /// Uses the tree given by the caller, or otherwise the first kept folder, as described on
        /// WriteTextFile.
        /// </summary>
        internal Uri WriteModelExportTextFile(string fileName, string jsonBackup)
        {
            return WriteTextFile(fileName, jsonBackup, MODEL_EXPORT_DIR);
        }

        internal Uri WriteSystemBackupTextFile(string fileName, string jsonBackup, Uri tree)
        {
            return WriteTextFile(fileName, jsonBackup, SYSTEM_BACKUP_DIR, tree);
        }

        /// <summary>
        /// Writes into the given tree, or else the first persisted one, even when several were
        /// granted. Returns null when there is none, so callers must handle a null Uri.
        /// </summary>
        private Android.Net.Uri WriteTextFile(string fileName, string jsonBackup, string backupDir, Uri tree = null)
        {
            var sdCardUri = tree ?? GetPersistedUris().FirstOrDefault();
            if (sdCardUri == null)
                return null;

            // Finds or creates the target subfolder first, so each new file lands inside it and
            // not at the root of the folder.
            DocumentFile backupDirFile = GetBackupDir(sdCardUri, backupDir);
            DocumentFile backupFile = backupDirFile.CreateFile("text/plain", fileName);

            WriteFile(backupFile, jsonBackup);

            return backupFile.Uri;
        }

        /// <summary>
        /// Decodes with Encoding.Unicode, the same encoding WriteFile uses, so text written by
        /// WriteTextFile comes back unchanged.
        /// </summary>
        internal string ReadTextFile(Uri fileUri)
        {
            DocumentFile backupFile = DocumentFile.FromSingleUri(_context, fileUri);

            Stream inputStream = _context.ContentResolver.OpenInputStream(backupFile.Uri);
            var contents = ReadFile(inputStream);
            inputStream.Close();

            return Encoding.Unicode.GetString(contents);
        }

        /// <summary>
        /// If the folder's own path already contains dirName, the folder itself is used. Otherwise
        /// the first child whose path contains dirName is used, or a new folder is created.
        /// Matching is by substring, so a child named "old_model_exports" also satisfies
        /// "model_exports".
        /// </summary>
        private DocumentFile GetBackupDir(Uri sdRoot, string dirName)
        {
            DocumentFile rootDir = DocumentFile.FromTreeUri(_context, sdRoot);

            if (!rootDir.Uri.Path.Contains(dirName))
            {
                var backupDir = rootDir.ListFiles().FirstOrDefault(x => x.Uri.Path.Contains(dirName));
                if (backupDir == null)
                {
                    rootDir = rootDir.CreateDirectory(dirName);
                }
                else
                {
                    rootDir = backupDir;
                }
            }
            return rootDir;
        }

        internal bool SdCardExists()
        {
            // Only the first kept grant is checked, even when several exist.
            var sdCardUri = GetPersistedUris().FirstOrDefault();
            if (sdCardUri == null)
                return false;

            return DocumentFile.FromTreeUri(_context, sdCardUri).Exists();
        }

        internal bool HandleActivityResult(int requestCode, Intent data)
        {
            // Returns false when the request code differs, no callback is registered or the picker
            // returned nothing, so the caller can handle the result another way.
            if (requestCode == INTENT_SELECT_TREE && _onActivityResultHandler != null && data != null)
            {
                // The grant is kept before the callback runs, so the callback can already list the
                // new folder.
                SavePermissions(data.Data);

                _onActivityResultHandler();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the stream to its end in 1024-byte chunks, stopping when Read returns 0; closing
        /// the stream is left to the caller.
        /// </summary>
        public static byte[] ReadFile(Stream stream)
        {
            List<byte> result = new List<byte>();
            int bytesRead = ReadChunk(stream, result);
            while (bytesRead > 0)
            {
                bytesRead = ReadChunk(stream, result);
            }
            return result.ToArray();
        }

        private static int ReadChunk(Stream stream, List<byte> contents)
        {
            byte[] bytes = new byte[1024];
            int bytesRead = stream.Read(bytes, 0, 1024);

            // Copies only the bytes actually read, so a short last read adds no leftover buffer
            // bytes.
            contents.AddRange(new ArraySegment<byte>(bytes, 0, bytesRead).ToArray());

            return bytesRead;
        }

        private void WriteFile(DocumentFile backupFile, string content)
        {
            Stream outputStreem = _context.ContentResolver.OpenOutputStream(backupFile.Uri);
            // GetBytes writes no byte-order mark, and ReadTextFile decodes with the same encoding.
            var contentBytes = Encoding.Unicode.GetBytes(content);
            outputStreem.Write(contentBytes, 0, contentBytes.Length);
            outputStreem.Close();
        }

        public Uri ImportFileFromExternal(Uri externalFile)
        {
            try
            {
                // The unique local name is chosen before decoding, so an existing file is never
                // overwritten.
                string fileName = GetLocalStorageFilePath(externalFile);

                var bitmap = Android.Provider.MediaStore.Images.Media.GetBitmap(_context.ContentResolver, externalFile);
                var resizedBitmap = ImageHelpers.ResizeImage(bitmap, 146, true);



                Stream outputStream = _context.OpenFileOutput(fileName, Android.Content.FileCreationMode.WorldReadable);
                // Always saves as JPEG at quality 90, whatever extension the chosen name carries.
                resizedBitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, outputStream);
                outputStream.Close();

                return Uri.Parse(_context.FilesDir.Path + "/" + fileName);
            }
            catch (Exception)
            {

                // Any failure, such as a Uri that is not a document Uri or an image that cannot be
                // decoded, returns null and not an exception.
                return null;
            }
        }

        private string GetLocalStorageFilePath(Uri extUri)
        {
            // Keeps the part after the last ':' of the document id and drops any folder part. For
            // example, "primary:Pictures/cat.jpg" gives "cat.jpg", or "cat1.jpg" and then
            // "cat2.jpg" when earlier names are taken.
            var name = DocumentsContract.GetDocumentId(extUri);
            string filename;
            if (name.Contains(':'))
              filename = name.Split(':').Last();
            else
            {
                filename = name;
            }

            var ext = Path.GetExtension(filename);
            filename = Path.GetFileNameWithoutExtension(filename);

            var fullFile = filename + ext;
            int counter = 1;
            while (File.Exists(Path.Combine(_context.FilesDir.Path, fullFile)))
            {
                fullFile = filename + counter.ToString() + ext;
                counter++;
            }
            return fullFile;
        }

        /// <summary>
        /// Returns a filesystem path or null. Document URIs are resolved by provider: external
        /// storage on the primary volume only, downloads by numeric id, and media by type and id.
        /// Other content URIs go through the _data column, and file URIs return their path.
        /// </summary>
        public static string GetPath(Context context, Android.Net.Uri uri) {
            if (DocumentsContract.IsDocumentUri(context, uri))
            {
                if (isExternalStorageDocument(uri))
                {
                    string[] docId = DocumentsContract.GetDocumentId(uri).Split(':');
                    string type = docId[0];

                    // Volumes other than "primary" fall through to the final null.
                    if (type.ToLower() == "primary")
                    {
                        return Android.OS.Environment.ExternalStorageDirectory + "/" + docId[1];
                    }
                }
                else if (IsDownloadsDocument(uri))
                {
                    string id = DocumentsContract.GetDocumentId(uri);
                    // A downloads document id is parsed as a number; a non-numeric id gives null.
                    if (!long.TryParse(id, out long downloadId))
                    {
                        return null;
                    }
                    // Looks the download up by id under the public downloads content Uri.
                    var contentUri = ContentUris.WithAppendedId(Android.Net.Uri.Parse("content://downloads/public_downloads"), downloadId);

                    return GetDataColumn(context, contentUri, null, null);
                }
                else if (IsMediaDocument(uri))
                {
                    string[] docId = DocumentsContract.GetDocumentId(uri).Split(':');
                    string type = docId[0];

                    Android.Net.Uri contentUri = null;
                    // Types other than image, video and audio return null straight away, with no
                    // query made.
                    if (type == "image")
                    {
                        contentUri = MediaStore.Images.Media.ExternalContentUri;
                    }
                    else if (type == "video")
                    {
                        contentUri = MediaStore.Video.Media.ExternalContentUri;
                    }
                    else if (type == "audio")
                    {
                        contentUri = MediaStore.Audio.Media.ExternalContentUri;
                    }
                    else
                    {
                        return null;
                    }

                    // The id is passed as a bound argument and not joined into the selection text.
                    string selection = "_id=?";
                    string[] selectionArgs = new string[]
                    {
                        docId[1]
                    };

                    return GetDataColumn(context, contentUri, selection, selectionArgs);
                }
            } else
            {
                if (uri.Scheme.ToLower() == "content") {
                    if (IsGooglePhotosUri(uri)) {
                        // For this photos provider the last path segment is returned as the path
                        // without a query.
                        return uri.LastPathSegment;
                    }
                    return GetDataColumn(context, uri, null, null);
                }
                else if (uri.Scheme == "file") {
                    return uri.Path;
                }
            }
            return null;
        }

        /// <summary>
        /// Asks only for the _data column and returns its value from the first row, or null when
        /// the cursor is null or empty; the finally block closes the cursor even when the query
        /// throws.
        /// </summary>
        public static string GetDataColumn(Context context, Android.Net.Uri uri, string selection, string[] selectionArgs) {
            Android.Database.ICursor cursor = null;
            string column = "_data";
            string[] projection = { column };

            try {
                cursor = context.ContentResolver.Query(uri, projection, selection, selectionArgs, null);
                if (cursor != null && cursor.MoveToFirst()) {
                    int index = cursor.GetColumnIndexOrThrow(column);
                    return cursor.GetString(index);
                }
            } finally {
                if (cursor != null)
                    cursor.Close();
            }
            return null;
        }

        public static bool isExternalStorageDocument(Android.Net.Uri uri) {
            return "com.android.externalstorage.documents" == uri.Authority;
        }

        public static bool IsDownloadsDocument(Android.Net.Uri uri) {
            return "com.android.providers.downloads.documents" == uri.Authority;
        }

        public static bool IsMediaDocument(Android.Net.Uri uri) {
            return "com.android.providers.media.documents" == uri.Authority;
        }

        public static bool IsGooglePhotosUri(Android.Net.Uri uri) {
            return "com.google.android.apps.photos.content" == uri.Authority;
        }
    }
}
