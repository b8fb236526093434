/*
 * Code-behind for the waste types page; its load handler is empty and never touches the declared
 * edit boxes or buttons.
 */
#region Using directives

using System;
using System.Web.UI;
using Welririx.DomainModel.Billing;
using Welririx.DomainModel.Common;
using Welririx.UI.Web.Controls;

#endregion

namespace Welririx.Billing
{
    public partial class WasteTypes : InfoViewerPage
    {
        protected void Page_Load(object sender, EventArgs e) {
        }
    }
}
