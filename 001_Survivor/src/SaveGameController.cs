/*
 * Stores game state as JSON files in a Save folder under the persistent data path, and Init
 * creates that folder before any write. Each typed Save or Write method rejects null, joins the
 * folder with its fixed file name and passes the result to WriteJsonFile, which keeps one backup
 * of the previous contents. Each Load method goes through LoadJsonFile, which returns null for a
 * missing or unreadable file. ResetGame deletes the progress, tutorial, statistic and unlock files
 * and leaves the option file alone.
 */
using DrabeVan;
using System.IO;
using UnityEngine;
using Sirenix.OdinInspector;
using System;

namespace Survivor
{
	public class SaveGameController : MonoBehaviour
	{
		/// <summary>
		/// Recomputed on every access from Application.persistentDataPath.
		/// </summary>
		private string saveFilesPath
		{
			get { return Path.Combine( Application.persistentDataPath, "Save" ); }
		}

		private IFileSystem fileSystem = new FileSystem();
		private IJsonConvert jsonConvert = new JsonDotNetLinker();

		private readonly string GAMEPROGRESS_FILENAME = "gameProgress.sav";
		private readonly string TUTORIAL_FILENAME = "tutorial.sav";
		private readonly string OPTION_FILENAME = "option.sav";
		private readonly string STATISTIC_FILENAME = "statistic.sav";
		private readonly string UNLOCKED_FILENAME = "unlocked.sav";

		public void Init()
		{
			// Checked first so that an existing folder and its files are left untouched.
			if ( !fileSystem.DirectoryExists( saveFilesPath ) )
			{
				fileSystem.CreateDirectory( saveFilesPath );
			}

			Debug.Log( "[SaveGameController] Init: " + saveFilesPath );
		}

		/// <summary>
		/// Takes a full path, unlike DeleteJsonFile, which takes a bare file name inside the save
		/// folder.
		/// </summary>
		public void WriteJsonFile( string filePath, object obj )
		{
			string data = jsonConvert.SerializeObject( obj, true );
			// When serialization yields null or empty text, nothing is written, and both the
			// existing file and its backup stay as they are.
			if ( string.IsNullOrEmpty( data ) )
			{
				Debug.LogError( "[SaveGameController] WriteJsonFile fail, json is empty: " + filePath );
				return;
			}

			// keep 1 previous version
			if ( fileSystem.FileExists( filePath ) )
			{
				string lastData = fileSystem.LoadText( filePath );
				if ( !string.IsNullOrEmpty( lastData ) )
				{
					// ChangeExtension swaps the extension, so gameProgress.sav is copied to
					// gameProgress.backup. Only one generation is kept and it is overwritten on
					// each save; an empty old file is not backed up.
					var backupFilePath = Path.ChangeExtension( filePath, "backup" );
					fileSystem.SaveText( backupFilePath, lastData );
				}
			}

			fileSystem.SaveText( filePath, data );
			Debug.Log( "[SaveGameController] WriteJsonFile Done: " + filePath );
		}

		/// <summary>
		/// Returns null when the file is missing, when its text is null, or when deserialization
		/// throws. The exception is logged and swallowed, so callers treat null as having no save.
		/// </summary>
		public T LoadJsonFile<T>( string filePath ) where T : class
		{
			if ( !fileSystem.FileExists( filePath ) )
			{
				return null;
			}

			string data = fileSystem.LoadText( filePath );
			if ( data == null )
			{
				return null;
			}

			T loadObj = default( T );
			try
			{
				loadObj = jsonConvert.DeserializeObject<T>( data );
			}
			catch (Exception)
			{
				Debug.LogError("[SaveGameCtrl] LoadJsonFile DeserializeObject ERROR: " + filePath);
			}
			return loadObj;
		}

		/// <summary>
		/// Takes a file name relative to the save folder and returns whether a file was deleted;
		/// the callers shown here ignore that result.
		/// </summary>
		private bool DeleteJsonFile( string fileName )
		{
			var saveFilePath = Path.Combine( saveFilesPath, fileName );
			if ( fileSystem.FileExists( saveFilePath ) )
			{
				fileSystem.DeleteFile( saveFilePath );
				return true;
			}
			return false;
		}

        #region GameProgress Data
        public void WriteGameProgress( GameProgress currentGameProgress )
		{
			if ( currentGameProgress == null )
			{
				Debug.LogError( "[SaveGameController] WriteGameProgress fail, currentGameProgress is null" );
				return;
			}

			var saveFilePath = Path.Combine( saveFilesPath, GAMEPROGRESS_FILENAME );
			this.WriteJsonFile( saveFilePath, currentGameProgress );
		}

		public GameProgress LoadGameProgress()
		{
			var saveFilePath = Path.Combine( saveFilesPath, GAMEPROGRESS_FILENAME );
			return LoadJsonFile<GameProgress>( saveFilePath );
		}

		public void DeleteGameProgressFile()
		{
			DeleteJsonFile( GAMEPROGRESS_FILENAME );
		}
        #endregion

        #region Settings
        /// <summary>
        /// The option file is not in this list, so settings survive a reset.
        /// </summary>
        public void ResetGame()
		{
			DeleteJsonFile( GAMEPROGRESS_FILENAME );
			DeleteJsonFile( TUTORIAL_FILENAME );
			DeleteJsonFile( STATISTIC_FILENAME );
			DeleteJsonFile( UNLOCKED_FILENAME );
		}

		public void SaveTutorialInfo( TutorialSaveInfo info )
		{
			if ( info == null )
			{
				Debug.LogError( "[SaveGameController] SaveTutorialInfo fail, info is null" );
				return;
			}

			var saveFilePath = Path.Combine( saveFilesPath, TUTORIAL_FILENAME );
			this.WriteJsonFile( saveFilePath, info );
		}

		public TutorialSaveInfo LoadTutorialInfo()
		{
			var saveFilePath = Path.Combine( saveFilesPath, TUTORIAL_FILENAME );
			return LoadJsonFile<TutorialSaveInfo>( saveFilePath );
		}

		public void SaveOptionInfo( OptionInfo info )
		{
			if ( info == null )
			{
				Debug.LogError( "[SaveGameController] SaveOptionInfo fail, info is null" );
				return;
			}

			var saveFilePath = Path.Combine( saveFilesPath, OPTION_FILENAME );
			this.WriteJsonFile( saveFilePath, info );
		}

		public OptionInfo LoadOptionInfo()
		{
			var saveFilePath = Path.Combine( saveFilesPath, OPTION_FILENAME );
			return LoadJsonFile<OptionInfo>( saveFilePath );
		}

		public void SaveStatisticInfo( StatisticInfo info )
		{
			if ( info == null )
			{
				Debug.LogError( "[SaveGameController] SaveStatisticInfo fail, info is null" );
				return;
			}

			var saveFilePath = Path.Combine( saveFilesPath, STATISTIC_FILENAME );
			this.WriteJsonFile( saveFilePath, info );
			Debug.Log( "SaveStatisticInfo DONE" );
		}

		public StatisticInfo LoadStatisticInfo()
		{
			var saveFilePath = Path.Combine( saveFilesPath, STATISTIC_FILENAME );
			return LoadJsonFile<StatisticInfo>( saveFilePath );
		}

		public void SaveUnlockedInfo( UnlockedInfo info )
		{
			if ( info == null )
			{
				Debug.LogError( "[SaveGameController] SaveUnlockedInfo fail, info is null" );
				return;
			}

			var saveFilePath = Path.Combine( saveFilesPath, UNLOCKED_FILENAME );
			this.WriteJsonFile( saveFilePath, info );
			Debug.Log( "SaveUnlockedInfo DONE" );
		}

		public UnlockedInfo LoadUnlockedInfo()
		{
			var saveFilePath = Path.Combine( saveFilesPath, UNLOCKED_FILENAME );
			return LoadJsonFile<UnlockedInfo>( saveFilePath );
		}
        #endregion
    }
}
