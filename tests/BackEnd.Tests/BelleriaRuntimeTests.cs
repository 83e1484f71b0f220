/*
 * Runs a whole mapping package through the runtime. Package zips the test package folder,
 * optionally edits Flow.xml, and encrypts the archive with a new Triple DES key and IV, which it
 * stores in the environment variables named by TripleDESCryptoHelper. Tests then load the package
 * and feed XML orders to the input tree. They check the output file, the validation messages, or
 * the refusal of a newer schema version.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using BELLERIA.Data.VendorDTR;
using BELLERIA.Runtime;
using Xunit;

namespace BackEnd.Tests
{
	public class BelleriaRuntimeTests
	{
		/// <summary>
		/// Two orders whose amounts, 12.5 and 7, add up to the total of 19.5 expected in the
		/// output.
		/// </summary>
		const string Orders = "<Orders><Order><Id>a1</Id><Amount>12.5</Amount><Date>20240131</Date></Order><Order><Id>b2</Id><Amount>7</Amount><Date>20240201</Date></Order></Orders>";

		// Zips the package folder, with Flow.xml changed by edit, and encrypts it with a key the test sets.
		internal static byte[] Package(Func<string, string> edit = null)
		{
			var zip = new MemoryStream();
			string dir = Path.Combine(Priv.Here, "data", "package");
			// Entry names are paths relative to the package folder; the archive is disposed before
			// zip.ToArray so its entries are fully written, and leaveOpen keeps the stream usable
			// afterwards.
			using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
				foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
					using (var w = new StreamWriter(archive.CreateEntry(file.Substring(dir.Length + 1)).Open()))
					{
						string text = File.ReadAllText(file);
						w.Write(edit != null && file.EndsWith("Flow.xml") ? edit(text) : text);
					}
			using (var des = TripleDES.Create())
			{
				// Each call makes a new key and IV and overwrites both variables.
				Environment.SetEnvironmentVariable(TripleDESCryptoHelper.KeySetting, Convert.ToBase64String(des.Key));
				Environment.SetEnvironmentVariable(TripleDESCryptoHelper.IVSetting, Convert.ToBase64String(des.IV));
				byte[] plain = zip.ToArray();
				return des.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
			}
		}

		[Fact]
		public void PackageMapsTwoRecordsToTheOutputFile()
		{
			FlowInstance flow = new FlowManager().GetInstance(Package(), false);
			MappingInstance mapping = flow.GetMappingInstances()[0];
			// SetContent validates the input and returns its messages; these valid orders give
			// none.
			ValidateMessage[] inputMessages = mapping.GetTreeInstances()[0].SetContent(System.Text.Encoding.UTF8.GetBytes(Orders));
			Assert.Empty(inputMessages);

			Assert.Empty(mapping.ExecuteAndValidate());
			string dir = Priv.TempDir();
			// SetOutputPath comes before GetOutputTempFilePath, whose result is expected inside
			// that folder.
			mapping.SetOutputPath(dir);
			string file = mapping.GetOutputTempFilePath();

			Assert.Equal(Path.Combine(dir, "payments.xml"), file);
			// Ids are uppercased, dates go from yyyyMMdd to dd.MM.yyyy, and amounts are
			// left-padded with zeros to eight characters; line breaks and double spaces are
			// stripped before comparing.
			Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\"?><Payments total=\"19.5\"><Payment ref=\"A1\" date=\"31.01.2024\">000012.5</Payment><Payment ref=\"B2\" date=\"01.02.2024\">00000007</Payment></Payments>",
				File.ReadAllText(file).Replace("\r", "").Replace("\n", "").Replace("  ", ""));
			flow.Clean();
		}

		[Fact]
		public void InputBreakingARuleOrTheSchemaGivesItsMessages()
		{
			// The edit swaps the rule's message text in Flow.xml, so the first assertion shows the
			// message text is taken from the package.
			MappingInstance mapping = new FlowManager().GetInstance(Package(f => f.Replace("Amount must be positive", "Betrag muss über null sein")), false).GetMappingInstances()[0];
			ValidateMessage[] messages = mapping.GetTreeInstances()[0].SetContent(System.Text.Encoding.UTF8.GetBytes(
				"<Orders><Order><Id>a1</Id><Amount>-3</Amount><Date>x</Date></Order><Order><Id>b2</Id><Amount>many</Amount><Date>x</Date></Order></Orders>"));

			Assert.Contains(messages, m => m.GetText() == "Betrag muss über null sein" && m.GetSeverity() == 1);
			Assert.Contains(messages, m => m.GetText() == "@5");
		}

		[Fact]
		public void PackageNewerThanTheRuntimeIsRefused()
		{
			// Raising schema_version above the runtime's makes GetInstance throw, with the
			// ERR_Schema_Higher_Than_Runtime text as its message.
			var ex = Assert.Throws<FlowRunTimeException>(() => new FlowManager().GetInstance(Package(f => f.Replace("schema_version=\"2.51\"", "schema_version=\"9.0\"")), false));
			Assert.Equal(Errors.ERR_Schema_Higher_Than_Runtime, ex.Message);
		}
	}
}
