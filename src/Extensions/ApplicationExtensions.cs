/*
 * Opens a Revit model file, clearing a read-only flag on disk first, then opening it with worksets
 * discarded and detached from its central model, even when the local copy belongs to another user.
 * Any failure is sent to the broadcaster and yields null instead of an exception.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Braletor.Galrovio.Tools.Logger.LogBroadcaster;
using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Security;

namespace Braletor.Galrovio.Revit.Extensions
{
    public static class ApplicationExtensions
    {
        /// <summary>
        /// These two attributes let the catch below also receive corrupted-state exceptions, such
        /// as access violations, on .NET Framework. Without them those exceptions skip managed
        /// catch blocks and end the process.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static Document OpenRevitDocument(this Application app, string documentPath)
        {
            try
            {
                var fileInfo = new FileInfo(documentPath);
                if (fileInfo.IsReadOnly)
                {
                    // This changes the file's attributes on disk for good, not just for the open
                    // call.
                    File.SetAttributes(documentPath, FileAttributes.Normal);
                }

                var openOptions = new OpenOptions {AllowOpeningLocalByWrongUser = true, DetachFromCentralOption = DetachFromCentralOption.DetachAndDiscardWorksets};
                return app.OpenDocumentFile(new FilePath(documentPath), openOptions);
            }
            catch (Exception e)
            {
                Broadcaster.Error(e);
                return null;
            }
        }
    }
}
