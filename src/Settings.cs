/*
 * Keeps the user's preferences in a JSON file under the roaming application data folder, alongside
 * read-only defaults read from basic.json in the program's base directory. The first use of
 * Instance calls Load, which hands StorageGuard.TryLoad one callback that deserializes the file
 * and another that builds defaults. Every Settings object goes through the private constructor,
 * which reads basic.json, so Basics is filled on the defaults path. SetLicenseFormats edits
 * OpenableFormats according to the license status, then calls Save to write the singleton back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Formats = BravoRa.Formats;
using Newtonsoft.Json;

namespace BravoRa
{
	class Settings
	{
		internal const string APPDIR_NAME = "CALNELIA Design Indexer";
		const string SETTINGS_FILE = "settings.json";
		const string BASICS_FILE = "basic.json";
		BasicSettings basics;

		public bool IgnoreTheExtension {get;set;} = true;
		public List<string> SearchDirectories {get;set;}
		public bool TheDesignsToBeInTheSameFolder {get;set;} = true;
		public bool ExpandOnSelect {get;set;} = true;
		public List<string> OpenableFormats {get;set;}
		public bool PrintFullPaths {get;set;}
		public bool DeleteTrash {get;set;} = true;
		public bool AskForDefaultPatterns {get;set;} = true;
		public string LastSelectedDir {get;set;}
		public string NewsCache {get;set;}
		public bool IncludeZipName {get;set;} = true;
		public bool ShowFormatOverlays {get;set;} = true;
		public bool ZipMergeFiles {get;set;} = true;
		public bool PrintKeywords {get;set;} = true;
		public bool PrintNotes {get;set;} = true;
		public int ThumbnailInRow {get;set;}

		/// <summary>
		/// Kept out of settings.json so these values always come from basic.json instead.
		/// </summary>
		[JsonIgnore]
		public BasicSettings Basics => basics;

		#region Singleton pattern

		static Settings instance;
		/// <summary>
		/// Lazy and unlocked: the first read runs Load, and later reads return the same object.
		/// </summary>
		public static Settings Instance {
			get {
				if (instance == null)
				{
					Load();
				}
				return instance;
			}
		}

		public static void Load()
		{
			StorageGuard.TryLoad(Path.Combine(GetSettingsDirectory(), SETTINGS_FILE),
				path => {
					instance = JsonHelper.DeserializeFromFile<Settings>(path);
					// A file that deserializes to null is treated as a failure by throwing instead
					// of returning with no instance.
					if (instance == null)
						throw new InvalidOperationException();
				},
				path => {
					// The constructor has already run LoadBasics, so basics is set before
					// DefaultSelectedDir is read below.
					instance = new Settings();
					instance.SearchDirectories = new List<string>();
					// The default folder is searched only if it exists, but LastSelectedDir takes
					// it either way.
					if (Directory.Exists(instance.basics.DefaultSelectedDir))
						instance.SearchDirectories.Add(instance.basics.DefaultSelectedDir);
					instance.LastSelectedDir = instance.basics.DefaultSelectedDir;
					if (Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Designs")))
						instance.SearchDirectories.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Designs"));
				});
			// Null both for fresh defaults and for a file with no such entry; either way every
			// supported extension starts as openable.
			if (instance.OpenableFormats == null)
				instance.OpenableFormats = new List<string>(Formats.FormatSelector.EnumerateSupportedExtensions());
		}

		/// <summary>
		/// Covers two groups of four extensions, (.hqv, .hqf, .qli, .hqwa) and (.dst, .jef, .pcs,
		/// .pes), and only where the format selector lists them. Adds are checked with Contains, so
		/// nothing is duplicated, and List.Remove on a missing item does nothing. For example, with
		/// "QuiltingFullEmbroideryExpired" a missing .hqv is added and a listed .pes is removed.
		/// Statuses ending in "Trail" only add the full group and leave the other untouched. An
		/// unmatched status changes nothing but still saves.
		/// </summary>
		public static void SetLicenseFormats()
		{
			// Read once before the loop, so every extension is judged against the same status.
			string license_status = LicenseVerifier.CheckLicenseStatus();

			foreach (string ext in Formats.FormatSelector.EnumerateSupportedExtensions())
			{
				// Trial and full status give the same result: all eight extensions are added.
				if (license_status == "Trial")
				{
					if (ext == ".hqv" || ext == ".hqf" || ext == ".qli" || ext == ".hqwa" || ext == ".dst" || ext == ".jef" || ext == ".pcs" || ext == ".pes")
					{
						if (!Instance.OpenableFormats.Contains(ext))
							Instance.OpenableFormats.Add(ext);
					}
				}

				// Removes all eight extensions.
				if (license_status == "Expired")
				{
					if (ext == ".hqv" || ext == ".hqf" || ext == ".qli" || ext == ".hqwa" || ext == ".dst" || ext == ".jef" || ext == ".pcs" || ext == ".pes")
					{
						Instance.OpenableFormats.Remove(ext);
					}
				}

				if (license_status == "QuiltingFullEmbroideryFull")
				{
					if (ext == ".hqv" || ext == ".hqf" || ext == ".qli" || ext == ".hqwa" || ext == ".dst" || ext == ".jef" || ext == ".pcs" || ext == ".pes")
					{
						if (!Instance.OpenableFormats.Contains(ext))
							Instance.OpenableFormats.Add(ext);
					}
				}

				if (license_status == "QuiltingFullEmbroideryTrail")
				{
					if (ext == ".hqv" || ext == ".hqf" || ext == ".qli" || ext == ".hqwa")
					{
						if (!Instance.OpenableFormats.Contains(ext))
							Instance.OpenableFormats.Add(ext);
					}
				}

				if (license_status == "QuiltingFullEmbroideryExpired")
				{
					if (ext == ".hqv" || ext == ".hqf" || ext == ".qli" || ext == ".hqwa")
					{
						if (!Instance.OpenableFormats.Contains(ext))
							Instance.OpenableFormats.Add(ext);
					}
					if (ext == ".dst" || ext == ".jef" || ext == ".pcs" || ext == ".pes")
					{
						Instance.OpenableFormats.Remove(ext);
					}
				}

				if (license_status == "QuiltingTrailEmbroideryFull")
				{
					if (ext == ".dst" || ext == ".jef" || ext == ".pcs" || ext == ".pes")
					{
						if (!Instance.OpenableFormats.Contains(ext))
							Instance.OpenableFormats.Add(ext);
					}
				}

				if (license_status == "QuiltingExpiredEmbroideryFull")
				{
					if (ext == ".dst" || ext == ".jef" || ext == ".pcs" || ext == ".pes")
					{
						if (!Instance.OpenableFormats.Contains(ext))
							Instance.OpenableFormats.Add(ext);
					}
					if (ext == ".hqv" || ext == ".hqf" || ext == ".qli" || ext == ".hqwa")
					{
						Instance.OpenableFormats.Remove(ext);
					}
				}
			}
			// Persists the result so the changed list is there on the next Load.
			Save();
		}

		public static void Save()
		{
			string path = Path.Combine(GetSettingsDirectory(), SETTINGS_FILE);
			StorageGuard.PrepareSave(path);
			JsonHelper.SerializeToFile(path, instance, false);
		}

		/// <summary>
		/// CreateDirectory does nothing if the folder already exists, so both loading and saving
		/// can rely on the folder being present.
		/// </summary>
		public static string GetSettingsDirectory()
		{
			string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), APPDIR_NAME);
			Directory.CreateDirectory(path);
			return path;
		}
		#endregion

		private Settings()
		{
			LoadBasics();
		}

		/// <summary>
		/// Reads from the executable's folder, not the user's; if basic.json is missing,
		/// StreamReader throws and no Settings object can be built.
		/// </summary>
		public void LoadBasics()
		{
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, BASICS_FILE);
			
			JsonSerializer serializer = new JsonSerializer();
			using (TextReader tr = new StreamReader(path))
			{
				using (JsonReader jr = new JsonTextReader(tr))
				{
					basics = serializer.Deserialize<BasicSettings>(jr);
				}
			}
		}

		public class BasicSettings
		{
			public Int32 PreviewImageSize { get; set; }
			public Color PreviewBackColor { get; set; }
			public Color PreviewForeColor { get; set; }
			public Color ThumbnailBackColor { get; set; }
			public Color ThumbnailForeColor { get; set; }
			public Color ThumbnailOutlineColor { get; set; }
			public int ThumbnailSize { get; set; }
			public string SupportUrl { get; set; }
			public string UniversityUrl { get; set; }
			public string FacebookUrl { get; set; }
			public string HelpUrlFormat { get; set; }
			public string AdsUrl { get; set; }
			public string NewsUrl { get; set; }
			public string NewsTagPrefix { get; set; }
			public string WhatsNewUrlFormat { get; set; }
			public string CacheExt { get; set; }
			public string CacheDir { get; set; }
			public string ExtractPathFormat { get; set; }
			public string SymlinkPath { get; set; }
			public string DefaultSelectedDir { get; set; }
			public string PSDesignsPath { get; set; }
			public string ResetDesignsSourcePath { get; set; }
			public string ResetDesignsTargetPath { get; set; }

			/// <summary>
			/// ExtractPathFormat is a composite format string whose {0} receives the user's
			/// Documents folder.
			/// </summary>
			[JsonIgnore]
			public string ExtractPath => string.Format(ExtractPathFormat, Environment.GetFolderPath(Environment.SpecialFolder.Personal));
			public string PSDExePath { get; set; }
			public string PSPExePath { get; set; }
			public string LicenseUrl { get; set; }
			public bool SearchUseAnd { get; set; }
			public string PrintFont { get; set; }
			public int GridPrintSize { get; set; }
			public string GridPrintFont { get; set; }
			public string GridPrintNoteFont { get; set; }
			public int GridPrintMargin { get; set; }
			public int GridPrintLineSpacing { get; set; }
		}
	}
}
