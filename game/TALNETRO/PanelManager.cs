using System.Collections.Generic;
using UnityEngine;

namespace TALNETRO
{
	public enum PANEL
	{
		NONE,
		LOGIN_CHOICE,
		LOGIN_EMAIL,
		REGISTER_EMAIL,
		GAME_SELECTION,
		FIRST_TUTORIAL,
		PAUSE,
		GAMEOVER
	}

	public enum POPUP
	{
		SIMPLE_DIALOG,
		NO_INTERNET,
		SESSION_EXPIRED,
		VERSION_AVAILABLE,
		VERSION_NEED,
		EMAIL_FAIL,
		TICKET_EARNED
	}

	/// <summary>
	/// MENU is the start-up scene (0), MAIN the platform's menus, GAME the mini-game.
	/// </summary>
	public enum SCENE
	{
		MENU,
		MAIN,
		GAME
	}

	/// <summary>
	/// One platform panel; its object is shown while it is the open panel.
	/// </summary>
	public class Panel : MonoBehaviour
	{
		public PANEL type;
	}

	/// <summary>
	/// Opens one panel at a time; opening one ends any loading. currentPanel is the open one (null
	/// with NONE); lastPanel is the last one opened and stays after it closes.
	/// </summary>
	public class PanelManager : Singleton<PanelManager>
	{
		[SerializeField] private List<Panel> _panels = new List<Panel>();

		public PANEL type { get; private set; }
		public Panel currentPanel { get; private set; }
		public Panel lastPanel { get; private set; }

		public void OpenPanel(PANEL panelType)
		{
			Panel panel = panelType == PANEL.NONE ? null : GetPanel(panelType);
			if (currentPanel != null && currentPanel != panel)
			{
				currentPanel.gameObject.SetActive(false);
			}

			ForegroundManager.Instance.HideLoader();
			currentPanel = panel;
			type = panelType;
			if (panel != null)
			{
				lastPanel = panel;
				panel.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// The scene's panel of that type; a panel the scene does not hold is made empty, hidden,
		/// under this manager.
		/// </summary>
		public Panel GetPanel(PANEL panelType)
		{
			foreach (Panel panel in _panels)
			{
				if (panel != null && panel.type == panelType)
				{
					return panel;
				}
			}

			GameObject panelObject = new GameObject(panelType.ToString(), typeof(RectTransform));
			panelObject.SetActive(false);
			panelObject.transform.SetParent(transform, false);
			Panel made = panelObject.AddComponent<Panel>();
			made.type = panelType;
			_panels.Add(made);
			return made;
		}
	}
}
