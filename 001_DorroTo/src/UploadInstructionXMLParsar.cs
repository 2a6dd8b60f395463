/*
 * Deserializes an upload instruction into UploadInstructionInfo, packs the named source file into
 * a zip or a plain copy, and sends it with ResponseFileUploader. After a successful upload it
 * moves any XML files in UploadTemp into the upload file's folder. After a failed one it copies
 * the upload file into UploadTemp. Cleanup deletes the zip, deletes the source files only after
 * success, and always deletes the upload file.
 */
using System;
using System.IO;
using EvraFen;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using log4net;
using System.Windows.Forms;
using System.Threading;
namespace DorroTo
{
    class UploadInstructionXMLParsar
    {
        
        /// <summary>
        /// Holds the instruction and is passed unchanged to DeserializeToObject.
        /// </summary>
        string fileToParse;
        public string UploadFilePath
        {
            get { return _uploadFilePath; }
        }
        string _uploadFilePath;
        public string UploadFileName
        {
            get { return _UploadFileName; }
        }
        string _UploadFileName;
        UploadInstructionInfo info;
        log4net.ILog log = log4net.LogManager.GetLogger(typeof(UploadInstructionXMLParsar));
        public UploadInstructionXMLParsar(string strXMLFile,string filePath,string fileName)
        {
            fileToParse=strXMLFile;
            _uploadFilePath = filePath;
            _UploadFileName = fileName;
        }
        
        /// <summary>
        /// The object argument is not read, and every normal return is 1. Deserialization happens
        /// before the try, so its exceptions reach the caller.
        /// </summary>
        public object sendFile(object obj)
        {
            Serialization ser = new Serialization(typeof(UploadInstructionInfo));
            info = new UploadInstructionInfo();
            info = (UploadInstructionInfo)ser.DeserializeToObject(fileToParse);


            string compressedZipFilePath = "";
            bool blFileUpload = false;
            try
            {
                ResponseFileUploader fileUploader = new ResponseFileUploader();
                string uploadTempLocationPath = Application.StartupPath + "//UploadTemp";
                DirectoryInfo folder = new DirectoryInfo(uploadTempLocationPath);
                if (!folder.Exists)
                    folder.Create();

                // The early return still runs the finally, so the upload file is deleted even when
                // the source file is missing.
                if (File.Exists(info.FilePath) == false )
                    return 1;

                //zip file
                compressedZipFilePath = createZIP();
                
                // createZIP returns an empty string when it fails before the zip path is set, and
                // the upload is then skipped.
                if (compressedZipFilePath != "" && compressedZipFilePath.Length > 0)
                {
                    log.Debug("UPLOAD START FOR FILE::" + compressedZipFilePath);
                    //upload file to server
                    blFileUpload = fileUploader.UploadToServer(Convert.ToString(info.IsCompressed), compressedZipFilePath, info.DealerID, info.InboxFileToDelete, info.InnerZipFileName,info.TimeString, info.Encrypt);
                    log.Debug("UPLOAD END FOR FILE::" + compressedZipFilePath);
                    if (blFileUpload)
                    {
                        
                        //Rename file
                        FileInfo[] tempZips = folder.GetFiles("*.xml");
                        // Moves XML files from UploadTemp into the upload file's folder. An
                        // IOException, such as a name already taken there, leaves that file in
                        // UploadTemp.
                        string newPath=System.IO.Path.GetDirectoryName(UploadFilePath);
                        foreach (FileInfo tempZip in tempZips)
                        {
                            try
                            { 
                            tempZip.MoveTo(newPath + "\\" + tempZip.Name);
                            }
                            catch(IOException)
                            {
                            }
                        }
                    }
                    else
                    {
                        //upload failed, keep a copy of the file in the temp folder
                        if (File.Exists(UploadFilePath))
                        {
                            // The copy overwrites any earlier copy of the same name in UploadTemp.
                            File.Copy(UploadFilePath, uploadTempLocationPath + "\\" + UploadFileName, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Error found in SendFile method...",ex);
            }
            finally
            {
                try
                {
                    // Waits 500 ms before deleting the zip and the source files.
                    Thread.Sleep(500);
                    if (compressedZipFilePath.Trim() != "" && compressedZipFilePath.Length > 0)
                    {
                        if (File.Exists(compressedZipFilePath))
                        {
                            File.Delete(compressedZipFilePath);
                        }
                    }
                    
                    //Need to delete the inner zip file. 
                    log.Debug("blFileUpload" + blFileUpload);
                    // The source file and its inner copy are removed only after a successful
                    // upload, so a failed upload keeps them.
                    if (blFileUpload)
                    {
                        if (File.Exists(info.FilePath))
                        {
                            string path = System.IO.Path.GetDirectoryName(info.FilePath);
                            log.Debug("Deleting Files from response folder :" + info.FilePath);
                            File.Delete(info.FilePath);
                            if (File.Exists(path + "\\" + info.InnerZipFileName))
                            {
                                File.Delete(path + "\\" + info.InnerZipFileName);
                            }
                        }
                    }
                    // The upload file is always deleted here. After a failure, only its copy in
                    // UploadTemp remains.
                    if (File.Exists(UploadFilePath))
                    {
                        log.Debug("Deleting Files from upload folder:" + UploadFilePath);
                        File.Delete(UploadFilePath);
                    }
                }
                catch (Exception p)
                {
                    log.Error("Error in sendFile", p);
                }
            }
            return 1;
        }

        /// <summary>
        /// Copies the source file under InnerZipFileName in the same folder, and only if that copy
        /// does not exist yet. With IgnoreZipData false, FastZip zips that folder non-recursively,
        /// using InnerZipFileName as the file filter. Otherwise the source is copied to
        /// ZipFileName. The path is set before zipping, so it is still returned if CreateZip
        /// throws.
        /// </summary>
        private string createZIP()
        {
            string compressedZipFilePath = "";
        //create compressed zip file
            try
            {
                string path = System.IO.Path.GetDirectoryName(info.FilePath);
                string fileName = System.IO.Path.GetFileName(info.FilePath);
                if (!File.Exists(path + "\\" + info.InnerZipFileName))
                {
                    File.Copy(info.FilePath, path + "\\" + info.InnerZipFileName, true);
                }
                compressedZipFilePath = path + "\\" + info.ZipFileName;
                if (info.IgnoreZipData == false)//not ignor zip, must need to compress file
                {
                    FastZip zip = new FastZip();
                    zip.CreateZip(compressedZipFilePath, path, false, info.InnerZipFileName);
                }
                else
                {
                    File.Copy(info.FilePath, compressedZipFilePath, true);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            return compressedZipFilePath;
        }
    }
}
