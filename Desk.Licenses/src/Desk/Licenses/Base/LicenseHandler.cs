/*
 * Keeps a product's local license file in step with a license server. LoadLicense is the main
 * entry point. It first moves a legacy file to the current path. It then validates an existing
 * file through CheckLicenseFile, or falls back to RequestOnlineLicense, which relies on the
 * subclass's RequestLicense, when the file is missing or the check reports code 10 or 11. Server
 * calls go through LicenseServiceClient, mostly with the key stored in the file's Value3.
 * Successful checks rewrite the file through LicenseData.SaveTo at the path from
 * ResolveLicensePath, and all logging goes through a logger that may be null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Licensing;
using Checksums;
using Desk.Licenses.Client2;
using Desk.Licenses.Contracts;
using Desk.Licenses.Model;
using Desk.Licenses.Model.Checked;
using MachineIdSource;
using Desk.Licenses._localization;
using NullLogging;
using PropertyNames;
using PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult = Desk.Licenses.Model.Checked.PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult;

namespace Desk.Licenses.Base
{
	/// <summary>
	/// Subclasses supply only RequestLicense. The settings below are plain Get/Set pairs that are
	/// read at call time, so changing them affects the next check.
	/// </summary>
	internal abstract class LicenseHandler
	{
		/// <summary>
		/// Filled lazily by ResolveMachineId. A null or whitespace value makes the next call read
		/// the ID again, so a non-blank value set beforehand replaces the reader.
		/// </summary>
		internal string MachineIdCache;

		internal string ProductName;

		/// <summary>
		/// Together with offlineCheckAllowed and the file's Value12 and Value135, this decides in
		/// CheckLicenseFile whether the server is contacted. Both settings start true in the
		/// constructor.
		/// </summary>
		private bool dailyCheckEnabled;

		private bool offlineCheckAllowed;

		/// <summary>
		/// When true, RequestOnlineLicense returns an invalid license at once without calling
		/// RequestLicense.
		/// </summary>
		private bool serialNumberInvalid;

		/// <summary>
		/// Starts as a NullLogger but may be set to null. The Log helpers use null-conditional
		/// calls and LogObjectProperties checks it explicitly, so a null logger only silences
		/// output.
		/// </summary>
		private ILogWrapper logger;

		private string licenseDirectory;

		/// <summary>
		/// Returns the server result and the key it belongs to. RequestOnlineLicense writes a file
		/// only when the result is non-null and the key is not blank, and it catches any exception
		/// thrown here.
		/// </summary>
		internal abstract (PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult result, string licenseKey) RequestLicense();

		internal string ResolveMachineId()
		{
			LogDebug(StringTable.GetString(1632479192 << 4 ^ 349862452));
			// Whitespace counts as missing, so the reader runs again on each call until a
			// non-blank ID comes back. The reader is disposed right after the read.
			if (string.IsNullOrWhiteSpace(MachineIdCache))
			{
				using (MachineIdReader reader = new MachineIdReader())
				{
					MachineIdCache = reader.ReadMachineId();
				}
			}
			LogDebug(StringTable.GetString(243767571 ^ 243769025));
			return MachineIdCache;
		}

		/// <summary>
		/// Fixed location beside the executing assembly. LoadLicense reads it only to move an
		/// existing file there over to ResolveLicensePath.
		/// </summary>
		[Obsolete]
		internal string LegacyLicensePath => Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), StringTable.GetString(-1995796471 ^ -1995794459));

		internal string ResolveLicensePath()
		{
			// An unset or nonexistent directory falls back to the assembly's folder, so a
			// configured directory that does not exist is ignored rather than created. Both
			// branches build the file name from ProductName plus a suffix.
			if (string.IsNullOrWhiteSpace(GetLicenseDirectory()) || !Directory.Exists(GetLicenseDirectory()))
			{
				return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), ProductName + StringTable.GetString(-1466843339 >> 6 ^ -22917382));
			}
			return Path.Combine(GetLicenseDirectory(), ProductName + StringTable.GetString(~1407635154 ^ -1407633109));
		}

		internal LicenseHandler(string productName)
		{
			dailyCheckEnabled = true;
			offlineCheckAllowed = true;
			logger = new NullLogger();
			ProductName = productName;
		}

		internal bool GetDailyCheckEnabled()
		{
			return dailyCheckEnabled;
		}

		internal void SetDailyCheckEnabled(bool value)
		{
			dailyCheckEnabled = value;
		}

		internal bool GetOfflineCheckAllowed()
		{
			return offlineCheckAllowed;
		}

		internal void SetOfflineCheckAllowed(bool value)
		{
			offlineCheckAllowed = value;
		}

		internal bool GetSerialNumberInvalid()
		{
			return serialNumberInvalid;
		}

		internal void SetSerialNumberInvalid(bool value)
		{
			serialNumberInvalid = value;
		}

		internal ILogWrapper GetLogger()
		{
			return logger;
		}

		internal void SetLogger(ILogWrapper value)
		{
			logger = value;
		}

		internal string GetLicenseDirectory()
		{
			return licenseDirectory;
		}

		internal void SetLicenseDirectory(string value)
		{
			licenseDirectory = value;
		}

		/// <summary>
		/// Asks the server directly and reads neither the local file nor the machine ID.
		/// </summary>
		internal List<string> ListLicenseFeatures()
		{
			return new LicenseServiceClient(ProductName, GetLogger()).ListLicenses();
		}

		internal License LoadLicense()
		{
			LogDebug(StringTable.GetString(-1466843339 >> 6 ^ -22917394));
			// The legacy file is moved only when nothing exists at the current path, so an
			// existing current file is never overwritten and the legacy file then stays where it
			// is.
			if (System.IO.File.Exists(LegacyLicensePath) && !System.IO.File.Exists(ResolveLicensePath()))
			{
				LogDebug(StringTable.GetString(614621177 ^ 614619067) + LegacyLicensePath + StringTable.GetString(-906980388 ^ -906978382) + ResolveLicensePath());
				System.IO.File.Move(LegacyLicensePath, ResolveLicensePath());
			}
			LogDebug(StringTable.GetString(-1302377555 ^ -1302379557));
			// A file still missing after migration goes straight to RequestOnlineLicense, whose
			// result may be null.
			if (!System.IO.File.Exists(ResolveLicensePath()))
			{
				LogWarn(StringTable.GetString(1880271202 ^ 1880269302) + ResolveLicensePath());
				return RequestOnlineLicense();
			}
			License license = CheckLicenseFile();
			if (!license.Valid)
			{
				// CheckLicenseFile sets code 10 when a product-name mismatch could not be
				// confirmed with the server. The file is kept and a new license is requested.
				if (license.ErrorCode == 10)
				{
					return RequestOnlineLicense();
				}
				// Code 11 means the machine ID does not match, so the file is deleted before a new
				// one is requested. Any other invalid code, such as 1, 12 or 104, is returned
				// unchanged.
				if (license.ErrorCode == 11)
				{
					if (System.IO.File.Exists(ResolveLicensePath()))
					{
						System.IO.File.Delete(ResolveLicensePath());
					}
					return RequestOnlineLicense();
				}
			}
			return license;
		}

		/// <summary>
		/// With rethrow set to true, any exception reaches the caller instead of becoming null.
		/// </summary>
		internal License LoadLicenseStrict(string licenseKey)
		{
			return LoadLicenseCore(licenseKey, true);
		}

		/// <summary>
		/// The key is used only when no file exists. Otherwise the existing file is checked and
		/// licenseKey is ignored. With rethrow false, any exception yields null.
		/// </summary>
		internal License LoadLicenseCore(string licenseKey, bool rethrow)
		{
			try
			{
				if (!System.IO.File.Exists(ResolveLicensePath()))
				{
					return ActivateLicense(licenseKey);
				}
				return CheckLicenseFile();
			}
			catch (Exception ex)
			{
				if (rethrow)
				{
					throw ex;
				}
			}
			return null;
		}

		/// <summary>
		/// The key is validated with the server before anything is written. A null reply gives code
		/// -1, and a failed reply gives the server's code, or -1 when it sent none. Only success
		/// writes the file, with generated values from the Create helpers in Value1, Value2,
		/// Value9, Value11, Value13, Value15 and Value17.
		/// </summary>
		private License ActivateLicense(string licenseKey)
		{
			ValueAccumulator accumulator = new ValueAccumulator();
			accumulator.AddText(StringTable.GetString(1947995286 ^ 1947993134));
			accumulator.AddText(StringTable.GetString(1880271202 ^ 1880269190));
			accumulator.AddText(licenseKey);
			accumulator.AddText(ProductName);
			accumulator.AddText(ResolveMachineId());
			accumulator.AddText(Environment.MachineName);
			PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult val = new LicenseServiceClient(ResolveMachineId(), ProductName, GetLogger()).PreCheckLicenseKey(licenseKey);
			if (val == null)
			{
				return new License(-1, Messages.LicenseActivationNotSuccessful);
			}
			if (!val.Success)
			{
				int? errorCode = val.ErrorCode;
				return new License(errorCode ?? (-1), Messages.LicenseActivationNotSuccessful);
			}
			new LicenseData
			{
				Value0 = (int)LicenseParser.ParseLicenseType(val.Type),
				Value1 = CreateGuidText(),
				Value2 = CreateHexGuid(),
				Value3 = licenseKey,
				Value4 = ResolveMachineId(),
				Value5 = ProductName,
				Value6 = val.Customer,
				Value7 = val.Matchcode,
				Value8 = DateTime.Now,
				Value9 = CreateHashCodeId(),
				Value10 = DateTime.Now,
				Value11 = CreateRandomExpiry(),
				Value12 = val.ExpiriDate,
				Value13 = CreateRandomExpiry(),
				Value14 = val.Features,
				Value15 = CreateRandomCode(),
				Value16 = val.Parameter,
				Value17 = CreateReversedDateText(),
				Value18 = val.SageNumber
			}.SaveTo(ResolveLicensePath());
			// The returned License is built from the server reply, not from the saved file.
			return new License(val);
		}

		private protected string CreateGuidText()
		{
			return Guid.NewGuid().ToString().ToUpper();
		}

		/// <summary>
		/// Joins the 16 bytes of a new GUID as decimal numbers, so bytes 255 and 7 appear as "255"
		/// and "7" with the string-table separator between them.
		/// </summary>
		private protected string CreateHexGuid()
		{
			return string.Join<byte>(StringTable.GetString(28198665 ^ 28200475), Guid.NewGuid().ToByteArray()).ToUpper();
		}

		/// <summary>
		/// The GUID's hash code is a signed int, so the text can start with a minus sign.
		/// </summary>
		private protected string CreateHashCodeId()
		{
			return Guid.NewGuid().GetHashCode().ToString().ToUpper();
		}

		private protected string CreateRandomCode()
		{
			Random random = new Random();
			random.Next(0, 10000);
			random.Next(0, 10000);
			// The upper bound of Random.Next is exclusive, so the number lies between 1000000 and
			// 9999998 and always has seven digits before formatting.
			return string.Format(StringTable.GetString(1715366931 << 6 ^ -1885663784), random.Next(1000000, 9999999)).ToUpper();
		}

		/// <summary>
		/// Picks today plus 0 to 6204 days, formats it with the current culture and reverses the
		/// characters. The text therefore depends on the machine's date format.
		/// </summary>
		private protected string CreateReversedDateText()
		{
			Random random = new Random();
			int num = 6205;
			return string.Join("", Enumerable.Select(Enumerable.Reverse((IEnumerable<char>)DateTime.Today.AddDays(random.Next(num)).ToString().ToUpper()), (char c) => c.ToString()));
		}

		private protected DateTime CreateRandomExpiry()
		{
			Random random = new Random();
			int num = 6205;
			// Random.Next(6205) yields 0 to 6204, and DateTime.Today gives midnight, so the result
			// is a date with no time part.
			return DateTime.Today.AddDays(random.Next(num));
		}

		/// <summary>
		/// Returns null when RequestLicense gives no result or a blank key, and on any exception
		/// after logging it and showing it in a message box. LoadLicense passes that null on to its
		/// caller.
		/// </summary>
		internal License RequestOnlineLicense()
		{
			if (GetSerialNumberInvalid())
			{
				return new License(-1, Messages.X0SerialNumberIsInvalid);
			}
			LogDebug(StringTable.GetString(847406987 ^ 847408813));
			try
			{
				LogDebug(StringTable.GetString(-233499791 ^ -233498073));
				var (val, text) = RequestLicense();
				if (val != null && !string.IsNullOrWhiteSpace(text))
				{
					LogDebug(StringTable.GetString(1238430277 ^ 1238432725));
					LicenseData licenseData = new LicenseData();
					licenseData.Value0 = (int)LicenseParser.ParseLicenseType(val.Type);
					licenseData.Value1 = CreateGuidText();
					licenseData.Value2 = CreateHexGuid();
					licenseData.Value3 = text;
					licenseData.Value4 = ResolveMachineId();
					licenseData.Value5 = ProductName;
					licenseData.Value6 = val.Customer;
					licenseData.Value7 = val.Matchcode;
					licenseData.Value8 = DateTime.Now;
					licenseData.Value9 = CreateHashCodeId();
					licenseData.Value10 = DateTime.Now;
					licenseData.Value11 = CreateRandomExpiry();
					licenseData.Value12 = val.ExpiriDate;
					licenseData.Value13 = CreateRandomExpiry();
					licenseData.Value14 = val.Features;
					licenseData.Value15 = CreateRandomCode();
					licenseData.Value16 = val.Parameter;
					licenseData.Value17 = CreateReversedDateText();
					// Value135 is written false here, so CheckLicenseFile's code 104 branch, which
					// needs Value135 true, does not apply to the file as written.
					licenseData.Value135 = false;
					licenseData.Value18 = val.SageNumber;
					LicenseData licenseData2 = licenseData;
					LogDebug(StringTable.GetString(unchecked(-(-521882089)) ^ 521879599));
					licenseData2.SaveTo(ResolveLicensePath());
					License license = new License(val);
					LogObjectProperties(license);
					LogDebug(StringTable.GetString(1305926927 ^ -648631532 ^ -1803521591));
					return license;
				}
				return null;
			}
			catch (Exception ex)
			{
				LogErrorException(ex);
				MessageBox.Show(ex.ToString());
				return null;
			}
		}

		/// <summary>
		/// The checks run in a fixed order: load the file, compare the product name, compare the
		/// machine ID, then validate online or offline. The first three return early. Codes set
		/// here are 1 for an unreadable file, 10 for a failed product re-check, 11 for a machine ID
		/// mismatch, 12 for a failed server check past the grace period, and 104 for an expired
		/// Value12 with Value135 set.
		/// </summary>
		private License CheckLicenseFile()
		{
			LogDebug(StringTable.GetString(785302677 >> 4 ^ 49079727));
			LogDebug(StringTable.GetString(-1235079215 ^ -1235081791));
			LogDebug(StringTable.GetString(-1895632617 ^ -1895630021));
			LicenseData licenseData = LicenseData.FromFile(ResolveLicensePath());
			LogDebug(StringTable.GetString(1046501294 ^ 1046502880));
			License license = new License(licenseData);
			// This check comes after the License is built, so a null file result still produces a
			// license object, here carrying code 1.
			if (licenseData == null)
			{
				LogError(StringTable.GetString(1880271202 ^ 1880269594));
				license.Valid = false;
				license.ErrorCode = 1;
				license.ErrorMessage = Messages.LicenseFileCouldNotBeLoaded;
				return license;
			}
			// A product mismatch is re-validated by key with the server. A valid reply rebinds the
			// file to this machine and product and saves it, and an invalid reply returns whatever
			// ApplyCheckResult set. A null reply or any exception becomes code 10, which makes
			// LoadLicense request a new license.
			if (string.IsNullOrWhiteSpace(licenseData.Value5) || licenseData.Value5 != ProductName)
			{
				LogDebug(StringTable.GetString(176834195 ^ 176835639) + licenseData.Value5 + StringTable.GetString(1993682382 ^ 1993680662) + ProductName + StringTable.GetString(1778666412 ^ 1778665494));
				try
				{
					LogDebug(StringTable.GetString(-1120874689 << 1 ^ 2053215392));
					PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult val = new LicenseServiceClient(ResolveMachineId(), ProductName, GetLogger()).PreCheckLicenseKey(licenseData.Value3);
					if (val != null)
					{
						LogObjectProperties(val);
						license.ApplyCheckResult(val);
						LogObjectProperties(license);
						if (license.Valid)
						{
							// Rewriting Value4 and Value5 lets the next CheckLicenseFile pass both
							// identity checks.
							licenseData.Value4 = ResolveMachineId();
							licenseData.Value5 = ProductName;
							licenseData.Value10 = DateTime.Now;
							licenseData.Value11 = CreateRandomExpiry();
							licenseData.Value12 = license.ExpiriDate;
							licenseData.Value13 = CreateRandomExpiry();
							licenseData.Value14 = val.Features;
							licenseData.Value15 = CreateRandomCode();
							licenseData.Value16 = val.Parameter;
							licenseData.Value17 = CreateReversedDateText();
							LogDebug(StringTable.GetString(1897349044 ^ 1897346228));
							licenseData.SaveTo(ResolveLicensePath());
						}
					}
					else
					{
						LogError(Messages.ServerError);
						throw new Exception(Messages.ServerError);
					}
				}
				catch (Exception)
				{
					license.Valid = false;
					license.ErrorCode = 10;
					license.ErrorMessage = Messages.SystemIDDerLizenzdateiPasstNichtZumAktuell;
					LogError(Messages.SystemIDDerLizenzdateiPasstNichtZumAktuell);
				}
				LogDebug(StringTable.GetString(-433361588 ^ -433362274));
				return license;
			}
			// A blank or different stored machine ID always ends with code 11 and no server call,
			// and LoadLicense then deletes the file.
			if (string.IsNullOrWhiteSpace(licenseData.Value4) || licenseData.Value4 != ResolveMachineId())
			{
				LogDebug(StringTable.GetString(-2040018572 << 6 ^ -1712171492) + licenseData.Value4 + StringTable.GetString(unchecked(-1300975107 + -1162875994) ^ 1831114619) + ResolveMachineId() + StringTable.GetString(~-1917068454 ^ 1917069087));
				try
				{
					throw new Exception();
				}
				catch (Exception)
				{
					license.Valid = false;
					license.ErrorCode = 11;
					license.ErrorMessage = Messages.SystemIDDerLizenzdateiPasstNichtZumAktuell;
					LogError(Messages.SystemIDDerLizenzdateiPasstNichtZumAktuell);
					return license;
				}
			}
			try
			{
				LogDebug(StringTable.GetString(-954556684 ^ -954559042));
				// The server is contacted only when Value135 is false and at least one of these
				// holds: Value12 is stored, Value10 is on another day with the daily check on, or
				// the offline check is allowed. Because both settings start true, a new handler
				// checks online for every file with Value135 false. Example: with Value135 false,
				// Value12 null, offline off, daily on and Value10 today, no call is made and the
				// else branch marks the license valid.
				if (!licenseData.Value135 && (licenseData.Value12.HasValue || (licenseData.Value10.Date != DateTime.Now.Date && GetDailyCheckEnabled()) || GetOfflineCheckAllowed()))
				{
					ValueAccumulator accumulator = new ValueAccumulator();
					accumulator.AddText(StringTable.GetString(-395050046 ^ -395048070));
					accumulator.AddText(StringTable.GetString(unchecked(-(1384183804)) ^ -1384185632));
					accumulator.AddText(licenseData.Value3);
					accumulator.AddText(ProductName);
					accumulator.AddText(ResolveMachineId());
					accumulator.AddText(Environment.MachineName);
					LogDebug(StringTable.GetString(126446824 ^ 1704350326 ^ 1646212160));
					PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult val2 = new LicenseServiceClient(ResolveMachineId(), ProductName, GetLogger()).PreCheckLicense(licenseData.Value3, licenseData.Value5, licenseData.Value4);
					if (val2 != null)
					{
						LogObjectProperties(val2);
						license.ApplyCheckResult(val2);
						LogObjectProperties(license);
						// Only a valid reply refreshes Value10, so the three-day grace below
						// counts from the last time Value10 was written, whether at creation,
						// rebind or a valid online check.
						if (license.Valid)
						{
							licenseData.Value10 = DateTime.Now;
							licenseData.Value12 = val2.ExpiriDate;
							licenseData.Value14 = val2.Features;
							licenseData.Value16 = val2.Parameter;
							licenseData.Value17 = CreateReversedDateText();
							LogDebug(StringTable.GetString(1715366931 << 6 ^ -1885663296));
							licenseData.SaveTo(ResolveLicensePath());
						}
					}
					else
					{
						LogError(Messages.ServerError);
						throw new Exception(Messages.ServerError);
					}
				}
				else if (licenseData.Value135 && licenseData.Value12.HasValue && licenseData.Value12.Value.Date < DateTime.Now.Date)
				{
					LogDebug(StringTable.GetString(-1951835446 ^ -1951837888));
					license.ExpiriDate = licenseData.Value12.Value;
					license.ErrorCode = 104;
					license.ErrorMessage = Messages.DemoLizenzSchlüsselIstAbgelaufen;
					license.Valid = false;
					LogObjectProperties(license);
				}
				else
				{
					// Reached when no server check is needed and nothing has expired, for example
					// Value135 true with no Value12.
					license.Valid = true;
					LogDebug(StringTable.GetString(1774424962 >> 5 ^ 55449346));
				}
			}
			catch (Exception ex2)
			{
				// Any failure above, including a null server reply, falls back on the stored
				// Value10. If it is no more than three days before today, the license counts as
				// valid and the unchanged data is saved again. Example: a last check three days
				// ago passes, while four days ago gives code 12.
				LogErrorException(ex2);
				if (licenseData.Value10.Date >= DateTime.Now.AddDays(-3.0).Date)
				{
					LogDebug(StringTable.GetString(-1645711531 ^ -1645714303));
					licenseData.SaveTo(ResolveLicensePath());
					license.Valid = true;
				}
				else
				{
					LogDebug(StringTable.GetString(-93160665 << 6 ^ -1667316286));
					license.ErrorCode = 12;
					license.Valid = false;
				}
			}
			return license;
		}

		/// <summary>
		/// Sends count for the key in the file's Value3. The result is false when there is no file
		/// or any step throws, and otherwise it is the server's answer.
		/// </summary>
		internal virtual bool RegisterLicenseCount(int count)
		{
			if (System.IO.File.Exists(ResolveLicensePath()))
			{
				try
				{
					LogDebug(StringTable.GetString(176834195 ^ 176835205));
					LogDebug(StringTable.GetString(-152387647 ^ -152390191));
					LicenseData licenseData = LicenseData.FromFile(ResolveLicensePath());
					return new LicenseServiceClient(ProductName, GetLogger()).AddLicenseCount(licenseData.Value3, count);
				}
				catch (Exception ex)
				{
					LogErrorException(ex);
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Follows the same pattern as RegisterLicenseCount, forwarding token and value unchanged
		/// for the stored key.
		/// </summary>
		internal virtual bool SubmitLicenseUpdate(string token, string value)
		{
			if (System.IO.File.Exists(ResolveLicensePath()))
			{
				try
				{
					LogDebug(StringTable.GetString(-152387647 ^ -152390663));
					LogDebug(StringTable.GetString(446587432 >> 6 ^ 6976408));
					LicenseData licenseData = LicenseData.FromFile(ResolveLicensePath());
					return new LicenseServiceClient(ProductName, GetLogger()).SetLicenseValue(licenseData.Value3, token, value);
				}
				catch (Exception ex)
				{
					LogErrorException(ex);
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Looks for a fixed string-table token among the values the server returns for the stored
		/// key, compared case-insensitively, and parses the first match as an int. A missing file,
		/// null reply, missing token, unparsable value or any caught exception all give 0, so 0
		/// also stands for no answer.
		/// </summary>
		internal virtual int GetLicenseCount()
		{
			LogDebug(StringTable.GetString(864008784 ^ -1759188139 ^ -1537516779));
			if (!System.IO.File.Exists(ResolveLicensePath()))
			{
				LogError(StringTable.GetString(~-232137439 ^ 232140420));
			}
			else
			{
				LogDebug(StringTable.GetString(unchecked(518537352 + -1534856865) ^ -1016316981));
				// FromFile is called outside the try, so an exception thrown while reading the
				// file reaches the caller.
				LicenseData licenseData = LicenseData.FromFile(ResolveLicensePath());
				LogDebug(StringTable.GetString(2103910967 << 3 ^ -348578924));
				LogDebug(StringTable.GetString(~1407635154 ^ -1407632397));
				try
				{
					PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult val = new LicenseServiceClient(ResolveMachineId(), ProductName, GetLogger()).PreCheckLicenseKey(licenseData.Value3);
					if (val != null)
					{
						PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResultLicenseValue[] values = val.Values;
						if (values != null && Enumerable.Any(values, (PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResultLicenseValue d) => d.Token.ToLower() == StringTable.GetString(64353534 ^ 64354408).ToLower()) && int.TryParse(Enumerable.First(values, (PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResultLicenseValue d) => d.Token.ToLower() == StringTable.GetString(216135214 ^ 1658290856 ^ 1849063440).ToLower()).Value, out var result))
						{
							return result;
						}
					}
				}
				catch (Exception ex)
				{
					LogErrorException(ex);
				}
			}
			return 0;
		}

		/// <summary>
		/// A blank token or either of two reserved string-table tokens returns empty without any
		/// server call. Otherwise the value of the first server entry whose token matches
		/// case-insensitively is returned. A missing file, no match or any caught exception also
		/// gives an empty string.
		/// </summary>
		internal virtual string GetLicenseValueByToken(string token)
		{
			LogDebug(StringTable.GetString(1231223837 ^ 1231222285));
			if (!System.IO.File.Exists(ResolveLicensePath()))
			{
				LogError(StringTable.GetString(-1900715447 ^ -1900712429));
			}
			else
			{
				if (string.IsNullOrWhiteSpace(token))
				{
					return string.Empty;
				}
				if (token.ToLower() == StringTable.GetString(2103910967 << 3 ^ -348578514).ToLower())
				{
					return string.Empty;
				}
				if (token.ToLower() == StringTable.GetString(1430700208 ^ 1430703108).ToLower())
				{
					return string.Empty;
				}
				LogDebug(StringTable.GetString(unchecked(500468159 - -1407346314) ^ 1907817061));
				LicenseData licenseData = LicenseData.FromFile(ResolveLicensePath());
				LogDebug(StringTable.GetString(1774424962 >> 5 ^ 55449264));
				LogDebug(StringTable.GetString(~-501451864 ^ 501450377));
				try
				{
					PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult val = new LicenseServiceClient(ResolveMachineId(), ProductName, GetLogger()).PreCheckLicenseKey(licenseData.Value3);
					if (val != null)
					{
						PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResultLicenseValue[] values = val.Values;
						if (values != null && Enumerable.Any(values, (PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResultLicenseValue d) => d.Token.ToLower() == token.ToLower()))
						{
							return Enumerable.First(values, (PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResultLicenseValue d) => d.Token.ToLower() == token.ToLower()).Value;
						}
					}
				}
				catch (Exception ex)
				{
					LogErrorException(ex);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Logs every public readable property and public field of target by reflection. A string
		/// is IEnumerable&lt;char&gt;, not IEnumerable&lt;string&gt;, so string values take the
		/// plain ToString branch. Dictionary entries print through KeyValuePair.ToString as "[key,
		/// value]".
		/// </summary>
		private protected void LogObjectProperties(object target)
		{
			if (GetLogger() != null)
			{
				PropertyInfo[] properties = target.GetType().GetProperties();
				LogDebug(StringTable.GetString(1715366931 << 6 ^ -1885665540) + target.GetType().Name);
				foreach (PropertyInfo propertyInfo in properties)
				{
					if (propertyInfo.CanRead)
					{
						object value = propertyInfo.GetValue(target);
						if (value != null)
						{
							if (value is IEnumerable<string>)
							{
								LogDebug(StringTable.GetString(1125901283 ^ 1125900729) + propertyInfo.Name + StringTable.GetString(1140309004 >> 4 ^ 71268772) + JoinQuoted(value as IEnumerable<string>));
							}
							else if (value is Dictionary<string, string>)
							{
								LogDebug(StringTable.GetString(1046501294 ^ 1046500852) + propertyInfo.Name + StringTable.GetString(-83886921 >> 6 ^ -1311338) + JoinQuoted(Enumerable.Select(value as Dictionary<string, string>, (KeyValuePair<string, string> d) => d.ToString())));
							}
							else
							{
								LogDebug(StringTable.GetString(1231223837 ^ 1231224391) + propertyInfo.Name + StringTable.GetString(1046501294 ^ 1046500810) + value.ToString());
							}
						}
						else
						{
							LogDebug(StringTable.GetString(122556085 ^ 122555631) + propertyInfo.Name + StringTable.GetString(~1915099722 ^ -1915099175));
						}
					}
				}
				// Fields have no dictionary case, so a Dictionary<string, string> field is logged
				// through its ToString, which gives the type name.
				FieldInfo[] fields = target.GetType().GetFields();
				foreach (FieldInfo fieldInfo in fields)
				{
					object value2 = fieldInfo.GetValue(target);
					if (value2 != null)
					{
						if (value2 is IEnumerable<string>)
						{
							LogDebug(StringTable.GetString(769746297 ^ 769746723) + fieldInfo.Name + StringTable.GetString(1947995286 ^ 1947995890) + JoinQuoted(value2 as IEnumerable<string>));
						}
						else
						{
							LogDebug(StringTable.GetString(1643097613 ^ 1643097175) + fieldInfo.Name + StringTable.GetString(-297110552 ^ -297111156) + value2.ToString());
						}
					}
					else
					{
						LogDebug(StringTable.GetString(1993682382 ^ 1993682836) + fieldInfo.Name + StringTable.GetString(478674855 >> 2 ^ 119668101));
					}
				}
			}
		}

		private string JoinQuoted(IEnumerable<string> items)
		{
			// Formats each item with a string-table format and joins the results with a
			// string-table separator. An empty sequence gives an empty string.
			return string.Join(StringTable.GetString(-191597734 ^ -191598118), Enumerable.Select(items, (string c) => string.Format(StringTable.GetString(119301730 ^ 119300960), c)));
		}

		/// <summary>
		/// Like the other Log helpers, this uses a null-conditional call, so messages are dropped
		/// when the logger is null.
		/// </summary>
		private protected void LogDebug(string message)
		{
			GetLogger()?.Debug(message);
		}

		private protected void LogInfo(string message)
		{
			GetLogger()?.Info(message);
		}

		private protected void LogWarn(string message)
		{
			GetLogger()?.Warn(message);
		}

		private protected void LogWarnException(Exception exception)
		{
			GetLogger()?.Warn(exception);
		}

		private protected void LogError(string message)
		{
			GetLogger()?.Error(message);
		}

		private protected void LogErrorException(Exception exception)
		{
			GetLogger()?.Error(exception);
		}
	}
}
