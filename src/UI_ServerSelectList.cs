/*
 * Holds the references and state for a server-selection list: serialized scroll, cell, grid and
 * input objects for the app host, the image host and the user, the selected login-history entry,
 * and the login-history rows. LoginHistoryData wraps a string array whose fields are read by
 * position.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UI_ServerSelectList : MonoBehaviour
{
    private enum SelectionType
    {
        /// <summary>
        /// The explicit 0 makes the app host the first value.
        /// </summary>
        AppHost = 0,
        ImgHost,
        User
    };

    [SerializeField] private GameObject scrollRoot = null;
    [SerializeField] private Transform cellRoot = null;
    [SerializeField] private GameObject originalCell = null;
    [SerializeField] private UIGrid grid = null;
    [SerializeField] private GameObject changeBtn = null;
    [SerializeField] private GameObject inputObj = null;
    [SerializeField] private UILabel selectURL = null;
    [SerializeField] private GameObject selectObj = null;
    [SerializeField] private UIInput inputText = null;
    [SerializeField] private GameObject inputImgObj = null;
    [SerializeField] private UILabel selectImg = null;
    [SerializeField] private GameObject selectImgObj = null;
    [SerializeField] private UIInput inputImgText = null;
    [SerializeField] private GameObject selectUser = null;
    [SerializeField] private UILabel selectUserLavel = null;

    private LoginHistoryData m_SelectData = null;
    private Action<string, string, string, string> m_OnClose;
    private List<LoginHistoryData> m_LoginHistoryData = new List<LoginHistoryData>();
    private List<GameObject> cellList = new List<GameObject>();
    private SelectionType currentSelection;

    public class LoginHistoryData
    {
		/// <summary>
		/// Holds the caller's array itself, so later changes to that array show through the
		/// properties.
		/// </summary>
		public string[] data;

		public LoginHistoryData(string[] arrData)
		{
			this.data = arrData;
		}

        /// <summary>
        /// Positions 0 to 4 hold the server name, user id, user name, mail and password, and each
        /// property needs its index to exist, so strPass needs at least five elements or it throws
        /// IndexOutOfRangeException.
        /// </summary>
        public string strServerName { get { return data[0]; } }
        public string strUserID { get { return data[1]; } }
        public string strUserName { get { return data[2]; } }
        public string strMail { get { return data[3]; } }
        public string strPass { get { return data[4]; } }
    }
}
