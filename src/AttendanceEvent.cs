/*
 * Builds the daily attendance calendar, a grid of AttendanceItem cells numbered row by row, where
 * days before the current daily count are marked received and today's cell is animated once
 * loading ends. OpenPanel plays that animation and keeps ClosePanel blocked until it finishes;
 * ReOpenPanel rebuilds the grid with closing allowed at once. Closing clears DailyReward, so a
 * later open marks today without the animation.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AttendanceEvent : MonoBehaviour
{
	public GameObject itemGroup;
	public UILabel titleLb;

	public GameObject attendangeItem;
	
	public Vector3[] widthPos;
	public Vector3[] heightPos;

	private AttendanceItem todayItem;

	private bool isOpenSuccess;

	private void Awake()
	{
		titleLb.text = MagiStringUtil.GetString(1116002);

		gameObject.SetActive(false);

		LobbySceneScriptManager.Instance.SetPanelLoadComplete = true;
	}

	public void OpenPanel()
	{
		ClientDataManager.Instance.CurrentPopupPanel = ClientDataManager.Panel_Type.Panel_Attendance;

		isOpenSuccess = false;

		SetAttendancePanel();

		gameObject.SetActive(true);

		StartCoroutine("TodayAttendanceMark");
	}

	public void ReOpenPanel()
	{
		ClientDataManager.Instance.CurrentPopupPanel = ClientDataManager.Panel_Type.Panel_Attendance;

		isOpenSuccess = true;

		SetAttendancePanel();

		gameObject.SetActive(true);
	}

	private void SetAttendancePanel()
	{
		int _dayCount = ClientDataManager.Instance.DailyCount;

		// The cells of an earlier open are removed first, so reopening shows one calendar.
		for( int _i=itemGroup.transform.childCount-1; _i>=0; _i-- )
		{
			NGUITools.Destroy(itemGroup.transform.GetChild(_i).gameObject);
		}
		todayItem = null;

		int _counter = 1;

		for( int _height=0; _height<heightPos.Length; _height++ )
		{
			for( int _width=0; _width<widthPos.Length; _width++ )
			{
				GameObject _obj = NGUITools.AddChild(itemGroup, attendangeItem);
				// A cell's position is its column offset plus its row offset; with seven columns,
				// row 1 column 2 gets day 10.
				_obj.transform.localPosition = widthPos[_width] + heightPos[_height];

				AttendanceItem _item = _obj.GetComponent<AttendanceItem>();

				_item.SetItem(_counter);

				if( _counter < _dayCount )
				{
					// 이미 받은 항목
					_item.OnAttendanceMark(false);
				}
				else if( _counter.Equals(_dayCount)  )
				{
					// 출석을 해야하는 항목
					if( ClientDataManager.Instance.DailyReward > 0 )
					{
						todayItem = _item;
					}
					else
					{
						_item.OnAttendanceMark(false);
					}
				}
				// else 못받은 항목

				_counter++;
			}
		}
	}

	private IEnumerator TodayAttendanceMark()
	{
		// Waits until the loading scene's manager is gone, then 0.8 seconds more, before marking.
		while( LoadingSceneManager.Instance != null )
		{
			yield return null;
		}

		yield return new WaitForSeconds(0.8f);

		if( todayItem !=null )
		{
			todayItem.OnAttendanceMark(true);

			while( !todayItem.TweenComplete )
			{
				yield return null;
			}
		}
		// Set even when there was no today cell, so the panel can always be closed after the wait.
		isOpenSuccess = true;
	}

	public void ClosePanel()
	{
		// Close requests during the opening animation are ignored.
		if( !isOpenSuccess )
		{
			return;
		}

		ClientDataManager.Instance.CurrentPopupPanel = ClientDataManager.Panel_Type.Panel_None;
		ClientDataManager.Instance.DailyReward = 0;

		// 이벤트 보상을 우편으로 빼서 new mark 안보이게 하던 처리를 우편new에 추가
		ClientDataManager.Instance.MailNew = true;

		LobbySceneScriptManager.Instance.m_MainBarEvent.Refresh();

		gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		itemGroup = null;
		titleLb = null;
		attendangeItem = null;

		widthPos = null;
		heightPos = null;

		todayItem = null;
	}
}
