/*
 * Keeps the current run's progress record and saves it as JSON under
 * persistentDataPath/GameProgressFiles. Init must run first: it stores the version stamped into
 * new records and creates the folder. InitCurrentGameProgress adopts a loaded record or makes one.
 * SetCurrentEvent sets the event that CreateNewSavedGameProgressEvent snapshots together with
 * currentGameProgress, and WriteGameProgress writes the record to <fileName>.json.
 */
using System;
using System.Collections.Generic;
using DrabeVan;
using UnityEngine;
using System.IO;
using System.Linq;

namespace Survivor
{
	public class GameProgressController : MonoBehaviour
	{
		IFileSystem fileSystem = new FileSystem();
		IJsonConvert jsonConvert = new JsonDotNetLinker();
		
		string gameVersion = string.Empty;
		public GameProgress currentGameProgress;
		
		private DateTime lastCheckDate;
		public GameProgressEventsOfStage currentEventsOfStage { get; private set; }
		public GameProgressEvent currentEvent { get; private set; }

		
		public static string GetGameProgressPath()
		{
			return Path.Combine(Application.persistentDataPath, "GameProgressFiles");
		}
		
		/// <summary>
		/// Lists only the top level of directoryPath and throws if the folder is missing. The
		/// extension test is case-sensitive, so "a.JSON" is skipped. Returned names keep their
		/// ".json" extension.
		/// </summary>
		public static List<string> GetJsonFileNamesFromDirectory(string directoryPath)
		{
			List<string> jsonFileNames = new List<string>();
			string[] fileEntries = Directory.GetFiles(directoryPath);
			for (int i = 0; i < fileEntries.Length; i++)
			{
				if (Path.GetExtension(fileEntries[i]) != ".json") continue;
				
				jsonFileNames.Add(Path.GetFileName(fileEntries[i]));
			}
			// Directory.GetFiles gives no order; the names start with the run's date and time, so
			// sorted by name the last file is the newest.
			jsonFileNames.Sort(StringComparer.Ordinal);
			
			Debug.Log("LoadFileNames DONE");

			return jsonFileNames;
		}
		
		private string jsonFileRootPath => GameProgressController.GetGameProgressPath();

		
		/// <summary>
		/// Sets currentGameProgress to null, so InitCurrentGameProgress must follow before anything
		/// reads it.
		/// </summary>
		public void Init(string gameVersion)
		{
			this.gameVersion = gameVersion;
			
			string savePath = jsonFileRootPath;
			if (!fileSystem.DirectoryExists(savePath))
			{
				fileSystem.CreateDirectory(savePath);
			}
			
			Debug.Log("[GameProgressCtrl] Save Directory: " + jsonFileRootPath);

			
			currentGameProgress = null;
		}

		/// <summary>
		/// gp is passed by ref so the caller's variable receives the new record when it was null.
		/// The result is true only in that case.
		/// </summary>
		public bool InitCurrentGameProgress(ref GameProgress gp)
		{
			bool isNew = false;
			if (gp == null)
			{
				gp = CreateNewGameProgress();
				isNew = true;
			}
			
			currentGameProgress = gp;

			return isNew;
		}

		private GameProgress CreateNewGameProgress()
		{
			// Random.Range with int bounds excludes 1000, so the suffix runs from 000 to 999 (7
			// becomes "007"). It keeps apart runs started in the same minute, since the time part
			// stops at minutes.
			string suffix = string.Format("{0:000}", UnityEngine.Random.Range(0, 1000));
			var data = new GameProgress(
				DateTime.Now.ToString("yyyyMMdd-HHmm-") + suffix,
				gameVersion
			);
			
			return data;
		}

		/// <summary>
		/// Returns the seconds since the previous call and restarts the interval. lastCheckDate
		/// starts at DateTime.MinValue, so the first call returns an enormous value.
		/// </summary>
		public double UpdateCheckDate()
		{
			var time = DateTime.Now;
			var delta = time - lastCheckDate;
			lastCheckDate = time;
			return delta.TotalSeconds;
		}

		/// <summary>
		/// Clamps the saved stage index into the list: -3 gives 0, and 5 with three stages gives 2.
		/// With an empty list the index becomes -1 and the indexer throws.
		/// </summary>
		public void SetCurrentEventsOfStage(GameProgress gp)
		{
			var events = gp.gameProgressEvents;
			int index = gp.indexOfStage;
			if (index < 0)
			{
				index = 0;
			}
			else if (index >= events.Count)
			{
				index = events.Count - 1;
			}
			
			currentEventsOfStage = events[index];
		}

		public void SetCurrentEvent(GameProgressEvent selectEvent)
		{
			currentEvent = selectEvent;
		}
		
		/// <summary>
		/// currentEvent and currentGameProgress must both be set first. hp and hpMax stay 0 when
		/// srcChara is null.
		/// </summary>
		public SavedGameProgressEvent CreateNewSavedGameProgressEvent(ArenaInfo arenaInfo, CharacterBase srcChara, int deltaCoin, double playingSec)
		{
			SavedGameProgressEvent saved = new SavedGameProgressEvent(
				currentEvent.eventIndex,
				currentEvent.eventType,
				currentEvent.subEventType,
				currentGameProgress.levelOfTotal,
				arenaInfo.roundCount,
				arenaInfo.coinAmount,
				deltaCoin,
				playingSec,
				arenaInfo.atmosphere
			);
			
			if (srcChara != null)
			{
				saved.hp = srcChara.hp;
				saved.hpMax = srcChara.GetHpMax();
			}

			return saved;
		}
		
		public void WriteGameProgress(GameProgress gameProgress)
		{
			if (gameProgress == null)
			{
				Debug.LogError("[GameProgressCtrl] WriteGameProgress fail, gameProgress is null");
				return;
			}
			
			string json = jsonConvert.SerializeObject(gameProgress, true);
			WriteJsonFile(jsonFileRootPath, gameProgress.fileName, json);
			
			Debug.Log("[WriteGameProgress]" + json);
		}
		
		/// <summary>
		/// Exceptions are logged and swallowed, so a failed write gives the caller no signal.
		/// </summary>
		private void WriteJsonFile(string directPath, string filename, string json)
		{
			try
			{
				if (!fileSystem.DirectoryExists(directPath))
				{
					fileSystem.CreateDirectory(directPath);
				}
				
				var path = Path.Combine(directPath, filename + ".json");
				if (fileSystem.FileExists(path))
				{
                    fileSystem.DeleteFile(path);
				}
				
				fileSystem.SaveText(path, json);
				Debug.Log("[GameProgressCtrl] WriteJsonFile Done: "+path);
			}
			catch (Exception e)
			{
				Debug.LogError("[GameProgressCtrl] WriteJsonFile ERROR: "+e);
			}
		}
    }
}
