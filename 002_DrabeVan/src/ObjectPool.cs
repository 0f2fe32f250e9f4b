/*
 * Pools GameObjects cloned from one prefab and uses the active flag to mark use: an inactive
 * member is free and an active one is handed out. GetPoolObject reuses the first free member,
 * clones a new one when spawn is on, or otherwise cycles through the members in order. Recycling
 * just deactivates a member. When the pool is destroyed, free members are destroyed at once and
 * members still in use get AutoDestroyOnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace DrabeVan
{
	/// <summary>
	/// 結束狀態後自動砍除
	/// </summary>
	public class AutoDestroyOnDisable : MonoBehaviour
	{
		void OnDisable()
		{
			// Runs on any disable, including when a parent is deactivated, and removes the whole
			// GameObject.
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// 物件池組件
	/// </summary>
	public class ObjectPool : MonoBehaviour, IEnumerable<GameObject>
	{
		/// <summary>
		/// 預設子物件
		/// </summary>
		[SerializeField]
		public GameObject prefab;
		/// <summary>
		/// 產生物件
		/// </summary>
		[SerializeField]public bool spawn = true;
		/// <summary>
		/// 是否包覆在物件池底下
		/// </summary>
		[SerializeField]public bool inPool = true;
		/// <summary>
		/// 預啟數量
		/// </summary>
		[SerializeField]
		public int preAmount;
		/// <summary>
		/// 子物件保持目前世界座標
		/// </summary>
		[SerializeField]
		public bool worldPosStays;

		/// <summary>
		/// 上次物件(次數制回收機制的上一個取用物件)
		/// </summary>
		GameObject lastObj;
		/// <summary>
		/// 物件池
		/// </summary>
		public List<GameObject> objPool = new List<GameObject>();

		// 迭代
		public IEnumerator<GameObject> GetEnumerator()
		{
			for ( int i = 0 ; i < objPool.Count ; i++ )
				yield return objPool[i];
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		void Awake()
		{
			for ( int i = 0 ; i < preAmount ; i++ )
				CreateObject();
		}

		public T GetPoolObject<T>() where T : class
		{
			GameObject go = GetPoolObject();
			return go == null ? null : go.GetComponent<T>();
		}

		/// <summary>
		/// 取得物件池物件
		/// </summary>
		public GameObject GetPoolObject()
		{
			GameObject obj = null;

			if ( objPool.Count != 0 )
				obj = objPool.Find( t => !t.activeSelf );

			if ( obj == null )
			{
				if ( spawn )
					obj = CreateObject();
				else if ( lastObj != null )
				{
					// 固定數量物件池回收機制
					int index = objPool.FindIndex( o => o == lastObj );

					// Round-robin over a fixed pool. With three members and lastObj at index 2,
					// reuse wraps to index 0, and a lastObj missing from the list also restarts at
					// index 0. The chosen member may still be active and in use elsewhere.
					if ( index < 0 || index >= objPool.Count - 1 )
						obj = objPool.First();
					else
						obj = objPool[index + 1];
				}
			}

			if ( obj != null )
				obj.SetActive( true );

			// When spawn is off and nothing has been handed out, a full pool returns null and
			// lastObj stays null.
			lastObj = obj;

			return obj;
		}

		/// <summary>
		/// 回收物件池
		/// </summary>
		/// <param name="obj"></param>
		public void RecyclePoolObject( GameObject obj )
		{
			if ( objPool.Contains( obj ) == false )
			{
				Debug.LogWarning( "[ObjectPool] Recycle Fail: " + obj.name );
				return;
			}

			obj.SetActive( false );
		}

		/// <summary>
		/// 回收所有物件池
		/// </summary>
		public void RecycleAllPoolObjects()
		{
			for ( int i = 0 ; i < objPool.Count ; i++ )
			{
				objPool[i].SetActive( false );
			}
		}

		[ContextMenu( "CreateObject" )]
		GameObject CreateObject()
		{
			GameObject obj = GameObject.Instantiate( prefab );
			objPool.Add( obj );

			if ( inPool )
				obj.transform.SetParent( this.transform, worldPosStays );

			// New clones start inactive, so they count as free and GetActiveCount does not include
			// them.
			obj.SetActive( false );

			return obj;
		}

		/// <summary>
		/// 取得活動中的物件數量
		/// </summary>
		/// <returns></returns>
		public int GetActiveCount()
		{
			return this.objPool.Count( ( obj ) => { return obj.activeSelf; } );
		}

		void OnDestroy()
		{
			for ( int i = 0 ; i < objPool.Count ; i++ )
			{
				if ( objPool[i] != null )
				{
					if ( !objPool[i].activeSelf )
						Destroy( objPool[i] );
					else
						objPool[i].AddComponent<AutoDestroyOnDisable>();
				}
			}
		}
	}
}
