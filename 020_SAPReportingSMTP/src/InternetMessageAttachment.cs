/*
 * Loads a file's bytes when constructed and renders them as a base64 MIME part. The file's
 * extension decides the encoding and MIME type. Only xls and xlsm are accepted, and any other
 * extension throws ArgumentException before the file is opened. ToRFC2045Format dispatches on the
 * stored type to build headers, then appends the encoded content.
 */
using System;
using System.IO;

namespace SAP.Reporting.SMTP
{
	public class InternetMessageAttachment
	{
		private MimeEncoding encoding;
		private MimeTypes mimeType;
		private byte[] content;
		private string fileName = string.Empty;
		private string fileExtension = string.Empty;

		public InternetMessageAttachment(string attachmentFilePath)
		{
			FileStream fs = null;
			BinaryReader br = null;
			string path = string.Empty;

			path = attachmentFilePath.Trim();
			this.fileName = Utils.FindFileNameFromPath(path);
			this.fileExtension = Utils.FindFileExtensionFromFileName(fileName);

			// The extension is compared upper-cased, so "xls", "Xls" and "XLS" are all accepted.
			switch(fileExtension.ToUpper())
			{
				case "XLS":
				case "XLSM":
					this.encoding = MimeEncoding.BASE64;
					this.mimeType = MimeTypes.APLICATION;
					break;
				default:
					throw new System.ArgumentException("This file extension(" + fileExtension + ") is not yet supported as attachment. The file failed to add as attachemnt was: " + path, "attachmentFilePath");
			}

			try
			{
				fs = new FileStream(path, FileMode.Open, FileAccess.Read);
				br = new BinaryReader(fs);
				// The whole file is read into memory in one call, sized from the stream length.
				this.content = br.ReadBytes((int)fs.Length);
				br.Close();
				fs.Close();
			}
			catch(System.Exception e)
			{
				// Read errors are rethrown with the original message in the text and the original
				// exception kept as the inner exception.
				throw new System.Exception("An error occured while reading the attachment. The original errormessage was: " + e.Message, e);
			}
		}

		public string ToRFC2045Format()
		{
			string result = string.Empty;

			switch(this.mimeType)
			{
				case MimeTypes.APLICATION:
					result = createRFC2045FormatOfApplicationMimeType();
					break;
				default:
					throw new System.Exception("An unsuported mimetype was encountered. The extension was: " + this.fileExtension);
			}

			return result;
		}

		private string createRFC2045FormatOfApplicationMimeType()
		{
			string result = string.Empty;

			if(this.encoding != MimeEncoding.BASE64)
			{
				throw new System.Exception("This mime-encoding is not supported by this mime-type. Mime-encoding: " + this.encoding + ", mime-type: " + mimeType);
			}

			// Example: for "report.XLSM" this writes "Content-Type: Application/xlsm", and the
			// Content-Disposition line carries the file name as stored.
			result = "Content-Type: Application/"+ this.fileExtension.ToLower() + "\r\n";
			result = result + "Content-Disposition: attachment; filename=\"" + this.fileName + "\"\r\n";
			result += "Content-Transfer-Encoding: base64\r\n";
			result += "\r\n";
			result += Utils.EncodeBase64(this.content);
			result += "\r\n\r\n";

			return result;
		}
	}
}
