using System;
using Welririx.UI.Web.Controls;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Welririx.Data.Transport.Common;
using Welririx.Data.Transport.Query;
using Welririx.Data.Client;
using Welririx.Log;
using Welririx.Data.Transport;

namespace Welririx.Billing
{
    /// <summary> 
    /// Info Viewer Page Class 
    /// </summary> 
    public partial class AccountTradeWasteSampleResults : InfoViewerPage
    {

        #region Page Event Handlers

        /// <summary> 
        /// The Page Load Event Handler 
        /// </summary> 
        protected void Page_Load(Object sender, EventArgs e)
        {
            
        }

        #endregion

    }
}
