using System;
using System.Collections.Generic;

using System.Security;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace SAP.Reporting.SMTP
{
	/// <summary>RFC2822Utils
	///		A class to provide utilities following the Internet Standard RFC2822
	///</summary>
	public class RFC2822Utils
	{
		/// <summary>RFC2822Utils.RFC2822Utils
		///		A class to provide utilities following the Internet Standard RFC2822
		///</summary>
		private RFC2822Utils()
		{
		}

		/// <summary>RFC2822Utils.foldField
		///		Implements folding according to RFC2822. Header fields must not exceed 998 characters.
		///		Basically we indicate where it is possible to break a long header field by adding a line break to the text.
		///	</summary>
		/// <param name="unfoldedText">The unfolded text</param>
		public static string FoldField(string unfoldedText)
		{
			// RFC 2822 limits a line to 998 characters, not counting the CRLF that ends it.
			const int maxLength = 998;
			string foldedText=string.Empty;
			string workingString=string.Empty;
			string lastChunk=string.Empty;
			int posOfNewHeaderField=0;
			MatchCollection mc = null;
			string regexPattern=string.Empty;
			int indexOfReplaceable=-1;
			int index=0;

			// If every chunk already fits, the text is returned as given, so text that is already
			// short enough is never refolded.
			if (ValidateLineLength(unfoldedText)==true)
			{
				// No foldment is needed, return immediately
				return unfoldedText;
			}

			// This string represents (as a regex string) the characters where we allow
			// a line to break.
			regexPattern="[\\s\\x2C\\x2E]"; // Whitespace (space, tab, line feed, return, new page), comma and period

			// First handle header fieds seperated with CRLF+whitespace (CRLF = carriage return line feed)
			workingString = unfoldedText;

			// Each existing "\r\n " ends one chunk. Every chunk is folded on its own, and the
			// separator is written back after it.
			posOfNewHeaderField = workingString.IndexOf("\r\n ");
			while(posOfNewHeaderField != -1)
			{
				lastChunk = workingString.Substring(0, posOfNewHeaderField);

				// Example: a 1200-character chunk whose last break character within the limit is
				// at 990 emits 990 characters and a CRLF. The loop then runs again on the 210
				// characters that remain, which begin with that break character.
				while (lastChunk.Length > maxLength)
				{

					mc = Regex.Matches(lastChunk, regexPattern);
					indexOfReplaceable = -1;
					index = 0;

					foreach (Match m in mc)
					{
						if (m.Index > maxLength)
						{
							// Stop the search, we will not find any more matches
							break; 
						}
						// A match at index 0 would produce an empty line, so it is skipped. The
						// loop keeps the last match at or before 998.
						if (m.Index > 0) indexOfReplaceable = m.Index;
						index++;
					}
					if (indexOfReplaceable == -1)
					{
						// This should not happen.
						indexOfReplaceable = maxLength;
						// The inserted space makes the next line start with whitespace. That is
						// what marks it as a continuation rather than a new header.
						lastChunk = lastChunk.Insert(maxLength, " ");
					}
					else if (lastChunk[indexOfReplaceable] != ' ')
					{
						// We had a match, but it was not a SPACE.
						// Therefor we add a space after this char.
						indexOfReplaceable++;
						lastChunk = lastChunk.Insert(indexOfReplaceable, " ");
					}

					foldedText = foldedText + lastChunk.Substring(0, indexOfReplaceable);
					foldedText = foldedText + "\r\n";
					lastChunk = lastChunk.Substring(indexOfReplaceable, lastChunk.Length - indexOfReplaceable);

				}

				foldedText = foldedText + lastChunk + "\r\n ";
			
				// The added \r\n space sequence will be recieved by the receiving part,
				// therefore we have to remove this from the unfolded part.
				workingString = workingString.Substring(posOfNewHeaderField+3, workingString.Length - (posOfNewHeaderField+3));

				posOfNewHeaderField = workingString.IndexOf("\r\n ");
			}
			
			// There is no more fields with the \r\n sequence in front.

			// Now we must handle the current field. We start at the end
			// and use a regex to sort out where we can put a split.
			// The entire field can't exceed 998 characters.

			lastChunk=workingString;
			while (lastChunk.Length > maxLength)
			{
				// We search from the right side and find the first match
				mc = Regex.Matches(lastChunk, regexPattern, RegexOptions.RightToLeft);
				indexOfReplaceable = -1;
				index = 0;

				foreach (Match m in mc)
				{
					if (m.Index <= maxLength && m.Index > 0)
					{
						// Stop the search, this is the rightmost allowed split
						indexOfReplaceable = m.Index;
						break; 
					}
					index++;
				}
				if (indexOfReplaceable == -1)
				{
					// This should not happen.
					indexOfReplaceable = maxLength;
					lastChunk = lastChunk.Insert(maxLength, " ");
				}
				else if (lastChunk[indexOfReplaceable] != ' ')
				{
					// We had a match, but it was not a SPACE.
					// Therefor we add a space after this char.
					indexOfReplaceable++;
					lastChunk = lastChunk.Insert(indexOfReplaceable, " ");
				}

				foldedText = foldedText + lastChunk.Substring(0, indexOfReplaceable);
				foldedText = foldedText + "\r\n";
				lastChunk = lastChunk.Substring(indexOfReplaceable, lastChunk.Length - indexOfReplaceable);
				
			}

			foldedText=foldedText+lastChunk;

			return foldedText;
		}

		/// <summary>RFC2822Utils.UnfoldField
		///		Removes folding as specified in RFC2822
		///</summary>
		/// <param name="foldedText">The folded text</param>
		public static string UnfoldField(string foldedText)
		{
			string unfoldedText=string.Empty;
			int newHeaderFieldPosition=0;

			// Only a CRLF followed by exactly one space is removed. A fold followed by a tab
			// stays, and any further whitespace after that space is kept.
			unfoldedText=foldedText;
			newHeaderFieldPosition = unfoldedText.IndexOf("\r\n ");
			while (newHeaderFieldPosition != -1)
			{
				unfoldedText = unfoldedText.Remove(newHeaderFieldPosition, 3);
				newHeaderFieldPosition = unfoldedText.IndexOf("\r\n ");
			}

			return unfoldedText;
		}
		

		/// <summary>RFC2822Utils.ValidateLineLength
		///		Checks if the field is folded properly, i.e. no chunk contains more than 998 characters
		///</summary>
		/// <param name="text">The text to check</param>
		public static bool ValidateLineLength(string text)
		{
			string workingString=string.Empty;
			string chunk=string.Empty;
			int nextLineBraking=0;
			
			workingString = text;
			// Empty text is valid. Null text is not accepted, because the IndexOf call on it
			// throws.
			while (workingString != "")
			{
				nextLineBraking = workingString.IndexOf("\r\n ");
				if (nextLineBraking != -1)
				{
					chunk = workingString.Substring(0, nextLineBraking);
					workingString = workingString.Remove(0, nextLineBraking+3);
				}
				else
				{
					chunk = workingString;
					workingString = string.Empty;
				}
				if (chunk.Length > 998)
				{
					return false;
				}
			}
			return true;
		}

		#region CheckSupportForAuthLogin

		/// <summary>
		/// Checks if the server supports authentication of Plain text username and password
		/// </summary>
		/// <param name="serverEHLOResponse">The response from the server.</param>
		public static bool CheckSupportForAuthLogin(string serverEHLOResponse) 
		{
			string reg=string.Empty;
			Match m=null;

			// Check to see if the server supports the AUTH LOGIN message
			reg="AUTH[=| | = ]?(.* )?LOGIN\\s"; 

			m = Regex.Match(serverEHLOResponse, reg, RegexOptions.IgnoreCase);
			if (m.Success) 
			{
				return true;
			}
			else 
			{
				return false;
			}

		}

		#endregion 

	}//End of RFC2822Utils
}//End of namespace SMTP
