using System;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
    /// <summary>
    /// The start page. The host that opens the trade waste pages in the full billing application is
    /// not here, so this page does its part: ?AccountServiceKey=N opens a new record from that account
    /// service; ?AccountTradeWasteKey=A,B,C opens record A and hands A, B and C on for next and first.
    /// </summary>
    public class Default : InfoViewerPage
    {
        private const string m_APPLETName = "Welririx.Billing.ManageAccountTradeWasteInformationApplet";

        #region Page Event Handlers

        /// <summary>
        /// The Page Load Event Handler
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            string sAccountServiceKey = Request.QueryString["AccountServiceKey"];
            string sAccountTradeWasteKeys = Request.QueryString["AccountTradeWasteKey"];
            if(!IsPostBack && (!string.IsNullOrEmpty(sAccountServiceKey) || !string.IsNullOrEmpty(sAccountTradeWasteKeys))) {
                Result result = Result.Success;
                VisualApplet objApplet;
                result += VisualApplet.StartApplet(m_APPLETName, out objApplet);
                ManageAccountTradeWasteInformationApplet objTradeWasteApplet = objApplet as ManageAccountTradeWasteInformationApplet;
                if(result.IsSuccess && !string.IsNullOrEmpty(sAccountServiceKey)) {
                    AccountService objAccountService = new AccountService { AccountServiceKey = Converter.CastToInt(sAccountServiceKey) };
                    result += objAccountService.LoadByKey();
                    if(result.IsSuccess) {
                        result += objTradeWasteApplet.InitView(objAccountService);
                    }
                }
                else if(result.IsSuccess) {
                    List<object> lstKeys = sAccountTradeWasteKeys.Split(',').Select(s => (object)s.Trim()).ToList();
                    objTradeWasteApplet.InfoViewerKeys = lstKeys;
                    result += objTradeWasteApplet.InitView(lstKeys[0]);
                }
                ShowResult(result);
            }
        }

        #endregion
    }
}
