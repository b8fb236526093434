using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.LF.Security;
using Welririx.UT.INFO360.Forms;
using Welririx.Log;
using Welririx.Data.Client;
using Welririx.Data.Transport;
using Welririx.Data.Transport.Common;
using Welririx.Data.Transport.Query;
using Welririx.UI.Web.Controls;
using Welririx.Drawing;
using Welririx.Applet;
using Welririx.UT.CIS;
using Welririx.Data;

namespace Welririx.Billing
{
    public partial class AccountTradeWasteInformation : System.Web.UI.UserControl
    {
        #region Page Event Handlers

        ///<summary>
        /// Page load event handler
        ///</summary>
        protected void Page_Load(Object sender, EventArgs e)
        {
            
        }

        #endregion
    }
}
