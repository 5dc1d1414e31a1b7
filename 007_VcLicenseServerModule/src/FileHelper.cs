/*
 * Keeps one license file per license server under a common data folder and lists the servers that
 * have one. File names come from server names through ServerToPath, and
 * EnumerateStoredLicenseFiles maps them back with PathToServer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TelveVo.Licensor.FileTypes;
using VcLicenseServerData;

namespace VcLicenseServerModule
{
	internal static class FileHelper
	{
		public static void StoreLicenseFile( string licenseServer, LicenseFile file )
		{
			string licenseFilePath = StoragePaths.GetCommonDataFilePath( LICENSE_FILES_FOLDER );
			// The folder must exist before the FileStream below opens a file inside it.
			if ( !Directory.Exists( licenseFilePath ) )
			{
				Directory.CreateDirectory( licenseFilePath );
			}

			// FileMode.Create replaces any file already stored for this server.
			using ( FileStream stream = new FileStream( StoragePaths.GetCommonDataFilePath( ServerToPath( licenseServer ) ), FileMode.Create, FileAccess.Write ) )
			using ( StreamWriter writer = new StreamWriter( stream ) )
			{
				FileUtility.WriteFile( file, writer );
			}
		}

		public static IEnumerable<string> EnumerateStoredLicenseFiles()
		{
			string licenseFilePath = StoragePaths.GetCommonDataFilePath( LICENSE_FILES_FOLDER );
			if ( Directory.Exists( licenseFilePath ) )
			{
				foreach ( var filePath in Directory.GetFiles( licenseFilePath ) )
				{
					yield return PathToServer( filePath );
				}
			}
		}

		public static bool HasStoredLicenseFiles
		{
			get
			{
				// This is false when the folder is missing or empty.
				return EnumerateStoredLicenseFiles().Any();
			}
		}

		public static LicenseFile GetStoredLicenseFile( string licenseServer )
		{
			// FileMode.Open throws if nothing was stored for this server.
			using ( FileStream stream = new FileStream( StoragePaths.GetCommonDataFilePath( ServerToPath( licenseServer ) ), FileMode.Open, FileAccess.Read ) )
			using ( StreamReader reader = new StreamReader( stream ) )
			{
				return FileUtility.ReadFile( reader );
			}
		}

		private static string ServerToPath( string licenseServer )
		{
			// Underscores are escaped first so they stay distinct from underscores that replace
			// dots, for example "lic_a.host" becomes "lic%5Fa_host.dat".
			return Path.Combine( LICENSE_FILES_FOLDER, licenseServer.Replace( "_", "%5F" ).Replace( '.', '_' ) + ".dat" );
		}

		/// <summary>
		/// Reverses ServerToPath: underscores stand for dots, and %5F for the name's own
		/// underscores.
		/// </summary>
		private static string PathToServer( string path )
		{
			return Path.GetFileNameWithoutExtension( path ).Replace( '_', '.' ).Replace( "%5F", "_" );
		}

		private static readonly string LICENSE_FILES_FOLDER = "LicenseFiles";
	}
}
