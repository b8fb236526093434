/*
 * Drives a trade waste docket page and its modal windows. It loads an account trade waste record
 * with its waste-type rows and sample results, and keeps those rows as DataTables in applet state
 * while the user adds, edits and deletes them. It then saves everything through the trade waste
 * component in one DataSet. Components are created once in SetDefaultValues and looked up by name
 * from CompList by the handlers; the PageToOpen state value, stored before a modal window opens,
 * tells InitialLoad whether the main page or the allowed-types list is loading. Rows carry a
 * status of NONE, ADD, UPDATE or DELETE, grids show the rows not marked DELETE, and a save runs
 * validation, carrier setup and the late-fee check before ManageAccountTradeWaste is called.
 */
namespace Welririx.Billing {
    using System;
    using System.Data;
	using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
    using Welririx.UI.Web.Events;
    using Welririx.UI.Web.State;

    /// <summary>
    /// Summary description for ManageAccountTradeWaste.
    /// </summary>
    public class ManageAccountTradeWasteInformationApplet: InfoViewerApplet {
        
        #region Private Constants

        //Customer Window Properties
        private const int m_WIDTHADDRESSTEMPLATEPage = 290;
        private const int m_HEIGHTADDRESSTEMPLATEPage = 380;

        //State Name
        private const string m_SVINITIALLATEFEESTATUS = "InitialLateFeeStatus";
        private const string m_SVWASTETYPESDataTable = "dtWasteTypes";
        private const string m_SVWASTEKEYTOUPDATE = "WasteKeyToUpdate";
        private const string m_SVPAGETOOPEN = "PageToOpen";
        private const string m_SVACCOUNTTWTYPESDataTable = "dtAccountTWTypes";
        private const string m_SVACCOUNTWASTERESULTSDataTable = "dtAccountWasteResults";
        private const string m_SVACCOUNTWASTERESULTKEY = "AccountWasteResultKey";
        /// <summary>
        /// Holds "EDIT" after the edit button is clicked and "UPDATE" once a stored record is
        /// loaded or saved; the record navigation handlers read it to decide whether to save before
        /// moving on.
        /// </summary>
        private const string m_SVACTIONSTATE = "ButtonState";

        //Moniker
        private const string m_ACCOUNTWASTEMoniker = "Welririx.Billing.AccountWaste";
        private const string m_ACCOUNTTWFIELDSMoniker = "Welririx.Billing.AccountTWFieldCollection";
        private const string m_ACCOUNTWASTERESULTMoniker = "Welririx.Billing.AccountWasteResult";
        private const string m_ACCOUNTTRADEWASTEMoniker = "Welririx.Billing.AccountTradeWaste";
        private const string m_ACCOUNTWASTESMoniker = "Welririx.Billing.AccountWasteCollection";
        private const string m_ACCOUNTWASTERESULTSMoniker = "Welririx.Billing.AccountWasteResultCollection";
        private const string m_TWOPERATIONHOURSMoniker = "Welririx.Billing.TWOperationHoursCollection";
        private const string m_TWVEHICLEREGSMoniker = "Welririx.Billing.TWVehicleRegCollection";
        private const string m_RESPONSIBLEPARTYSMoniker = "Welririx.Billing.ResponsiblePartyCollection";

        //UCC's and Applets
        private const string m_ACCOUNTTRADEWASTEUserControl = "uccAccountTradeWaste";
        private const string m_SAMPLERESULTSUserControl = "uccSampleResultsGrid";
        private const string m_ACCOUNTNUMBERPOPUPApplet = "Welririx.Billing.AccountNumberPopupApplet";

        #endregion
        
        #region Local Variables

        //Page Url
        private string m_PAGEURL = "ManageAccountTradeWaste.aspx";

        //Componet Name
        private string m_ACCOUNTWASTE = "AccountWaste";
        private string m_ACCOUNTTWFIELDS = "AccountTWFieldCollection";
        private string m_ACCOUNTWASTERESULT = "AccountWasteResult";
        private string m_ACCOUNTTRADEWASTE = "AccountTradeWaste";

        #endregion

        #region Private Structures

        //Result Struct (Result Codes)
		public struct ResultCodesApplet {
            //Null Component
            public static long NULLComponent = 0;
            //Null Control
            public static long NULLControl = 1;
            //Failed Operation
            public static long FAILEDOperation = 2;
		}

        #endregion

        #region Constructors

        ///<summary>
        ///Constructor of Applet class.
        ///</summary>
        public ManageAccountTradeWasteInformationApplet() : base() {}

        #endregion

        /// <summary>
        /// Sets the default data
        /// </summary>
        /// <returns></returns>   
        protected override Result SetDefaultValues() {
            // Creates the four working components and registers them in CompList. Each creation is
            // attempted even when an earlier one failed, so the returned result lists every
            // component that could not be made, and most handlers later report their own
            // NULLComponent error if one is missing. The base defaults run first; if they fail, no
            // component is created.
            Result result = Result.Success;
            result += base.SetDefaultValues();  
          
            if(result.IsSuccess) {
                // The component is created for the current user, and the instance registered here
                // is the one every later GetByID(m_ACCOUNTWASTE) returns for the life of the
                // applet.
                IAccountWaste objAccountWaste = this.NewComponent(m_ACCOUNTWASTEMoniker, base.CurrentUser) as IAccountWaste;
                if(objAccountWaste != null) {
                    base.CompList.Add(objAccountWaste, m_ACCOUNTWASTE);
                }
                else {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create Account Waste object in SetDefaultValues()"); 
                }

                // This collection is shared: LoadAccountTWFields reloads it per account service,
                // and both LoadWasteTypeGrid and LoadSelectedTradeWasteType read it to decide
                // which waste types may be chosen.
                IAccountTWFieldCollection objAccountTWFields = this.NewComponent(m_ACCOUNTTWFIELDSMoniker, base.CurrentUser) as IAccountTWFieldCollection;
                if(objAccountTWFields != null) {
                    base.CompList.Add(objAccountTWFields, m_ACCOUNTTWFIELDS);
                }
                else {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create Account Trade waste fields object in SetDefaultValues()"); 
                }
               
                IAccountWasteResult objAccountWasteResult = this.NewComponent(m_ACCOUNTWASTERESULTMoniker, base.CurrentUser) as IAccountWasteResult;
                if(objAccountWasteResult != null) {
                    base.CompList.Add(objAccountWasteResult, m_ACCOUNTWASTERESULT);
                }
                else {                    
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create Account Waste Result object in SetDefaultValues()"); 
                }
             
                IAccountTradeWaste objAccountTradeWaste = this.NewComponent(m_ACCOUNTTRADEWASTEMoniker, base.CurrentUser) as IAccountTradeWaste;
                if(objAccountTradeWaste != null) {
                    base.CompList.Add(objAccountTradeWaste, m_ACCOUNTTRADEWASTE);
                }
                else {                    
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create Account Waste Result object in SetDefaultValues()");                    
                }                
            }                        
            return result;
        }

        /// <summary>
        /// Cleans up any state values associated with the applet.
        /// </summary>
        protected override void CleanUpStateSettings() {
            // The base cleanup runs first, then each state key this applet owns is cleared, so a
            // later use of the applet starts without stale tables, keys or a modal-page marker.
            // PageToOpen in particular must go, or InitialLoad would keep filling the
            // allowed-types list instead of building the main page.
            base.CleanUpStateSettings();
            this.ClearStateValue(m_SVINITIALLATEFEESTATUS);
            this.ClearStateValue(m_SVWASTETYPESDataTable);
            this.ClearStateValue(m_SVWASTEKEYTOUPDATE);
            this.ClearStateValue(m_SVPAGETOOPEN);
            this.ClearStateValue(m_SVACCOUNTTWTYPESDataTable);
            this.ClearStateValue(m_SVACCOUNTWASTERESULTSDataTable);
            this.ClearStateValue(m_SVACCOUNTWASTERESULTKEY);
            this.ClearStateValue(m_SVACTIONSTATE);
        }

		#region Load Page
    
        /// <summary>
        /// Gets the url to the XML page that displays the manage account trade waste.
        /// </summary>
        protected override string PageUrl {
            get {                
                // For example, a PagePath of "Billing" gives
                // "Billing/ManageAccountTradeWaste.aspx"; both the window and the view-page forms
                // of InitView open this URL.
                return base.PagePath + "/" + m_PAGEURL;
            }
        }

        /// <summary>
        /// Loads the account trade waste from the account service page.
        /// </summary>
        /// <param name="p_objAccountService"></param>
        /// <returns></returns>
        public Result InitView(IAccountService p_objAccountService) {
            // Starts a new docket from an account service. The waste-type and sample-result tables
            // are built by loading with key 1, a value the rest of the applet does not treat as a
            // stored record because its checks require keys above 1. Next the trade waste fields
            // allowed for the service are loaded, then the account and service are copied onto the
            // trade waste component, and the 730 by 736 modal window opens only if every earlier
            // step succeeded.
            Result result = Result.Success;
            result += this.LoadAccountWaste(1);  
            
            if(result.IsSuccess) {
                // The allowed waste types depend on the service key, so they must be loaded before
                // the user can open the waste type picker in the new window.
                result += this.LoadAccountTWFields(p_objAccountService.AccountServiceKey);  
            }
            if(result.IsSuccess) {
                result += this.LoadAccountWasteResults(1);                   
            }                            
            if(result.IsSuccess) {
                result += LoadAccountService(p_objAccountService);                   
            }                            
            if(result.IsSuccess) {
                result += base.OpenModalWindow(this.PageUrl, 730, 736, "Account Trade Waste");
            }
            if(result.IsSuccess) {
                // The flag is reset to false only once the window opened successfully.
                this.SaveStateValue(m_SVINITIALLATEFEESTATUS, false);
            }
            return result;
        }

        /// <summary>
        /// Loads the data for the account trade waste page.
        /// </summary>
        /// <param name="p_iAccountTradeWasteKey"></param>
        /// <returns></returns>
        public Result InitView(object p_iAccountTradeWasteKey, bool setViewPage) {
            // Opens a stored docket by key. With setViewPage true, ShowNextPrevButton is stored as
            // false and the record is shown as a view page, so SetupNavigationBar leaves out the
            // next and first-record buttons. With false, a 730 by 736 window opens with those
            // buttons. A key of "42", for example, initialises the info viewer with 42 and loads
            // record 42 with its waste and result rows.
            Result result = Result.Success;

            if(setViewPage) {
                this.SaveStateValue("ShowNextPrevButton", false);
            }

            result += base.InitInfoViewer(p_iAccountTradeWasteKey, m_ACCOUNTTRADEWASTE);
            if(result.IsSuccess) {
                // The key is passed as an object, so it is cast to int here; the same cast is used
                // when the navigation handlers load a record.
                result += LoadComponents(Converter.CastToInt(p_iAccountTradeWasteKey));
                if(result.IsSuccess) {
                    if(!setViewPage) {
                        result += this.OpenWindow(PageUrl, 730, 736);
                    }
                    else {
                        result += this.SetViewPage(PageUrl);                        
                    }
                }
            }
            return result;         
        }

        /// <summary>
        /// LOads the information to the account trade waste page.
        /// </summary>
        /// <param name="p_iAccountTradeWasteKey"></param>
        /// <returns></returns>
        public override Result InitView(object p_iAccountTradeWasteKey) {
            // The single-argument form opens the record in a window with navigation buttons.
            return this.InitView(p_iAccountTradeWasteKey, false);
        }

        /// <summary>
        /// Runs when the page behind this applet first loads. Once the base load succeeds,
        /// LoadAccountTradeWaste uses PageToOpen to decide between the main docket page and the
        /// allowed-types list.
        /// </summary>
        protected override Result InitialLoad() {
            Result result = Result.Success;
            result += base.InitialLoad();
            if(result.IsSuccess) {
                result += this.LoadAccountTradeWaste();                
            }
            return result;
        }
        #endregion       

        #region Button Click Events
        /// <summary>
        /// This event will open modal window for the Registered carrier search
        /// </summary>
        public Result OnClickCarrierRegistration() {
            // Whatever is typed in the carrier registration box is passed to the vehicle
            // registration search applet as its starting value, and OnCloseCarrierPopup receives
            // the chosen key when the search closes.
            Result result = Result.Success;

            //Get the in-home registration value

            string carrierReg = Converter.CastToString(this.GetControlValueContaining("ebCarrierRegistration"));

            result += this.CallChildApplet("Welririx.Billing.TWVehicleRegApplet", 
                                            new EventDelegate(OnCloseCarrierPopup),
                                            carrierReg);
            return result;            
        }

        /// <summary>
        /// Sets the selected carrier registration on the account trade waste.
        /// </summary>
        /// <returns></returns>
        public Result OnCloseCarrierPopup(params object[] p_objCarrierKey) {
            // An empty argument list, as when the search closes without a choice, leaves the
            // record untouched. Otherwise the first argument becomes the truck registration key,
            // the registration is loaded and the address box is rebuilt from its contact.
            // onTextChangeCarrier also calls this with a key found from the typed text.
            Result result = Result.Success;
            if(p_objCarrierKey.Length > 0) {
                IAccountTradeWaste objAccountTradeWaste = base.CompList.GetByID(this.m_ACCOUNTTRADEWASTE) as IAccountTradeWaste;
                if(objAccountTradeWaste != null) {
                    objAccountTradeWaste.TWVehicleReg.TWVehicleRegKey = Converter.CastToInt(p_objCarrierKey[0]);
                    result += objAccountTradeWaste.TWVehicleReg.LoadByKey();
                    // The truck's tare replaces the docket's tare even if one is already set;
                    // LoadTrailerReg, by contrast, keeps an existing tare.
                    objAccountTradeWaste.Tare = objAccountTradeWaste.TWVehicleReg.Tare;
                    result += this.LoadAddressField();
                }
                else {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to Retrieve Account Waste object in OnCloseCarrierPopup()");
                }
            }
            return result;
        }

        /// <summary>
        /// Opens the Popup for the TrailerReg.
        /// </summary>
        /// <returns></returns>
        public Result OnClickTrailerRegistration() {
            // Same flow as the carrier search, but reading the trailer registration box and
            // closing into OnCloseTrailerPopup.
            Result result = Result.Success;                        

            //Get the in-home registration value
            string reg = Converter.CastToString(this.GetControlValueContaining("ebTrailerRegistration"));
            result += this.CallChildApplet("Welririx.Billing.TWVehicleRegApplet", 
                                            new EventDelegate(OnCloseTrailerPopup),
                                            reg);
            return result;            
        }

        /// <summary>
        /// Sets the selected trailer registration on the account trade waste.
        /// </summary>
        /// <param name="p_objCarrierKey"></param>
        /// <returns></returns>
        public Result OnCloseTrailerPopup(params object[] p_objCarrierKey) {
            // The trailer is kept on the docket only as a key in TrailerReg, not as a loaded
            // object. LoadTrailerReg therefore loads a fresh registration to fill the tare, the
            // trailer box text and the address. An empty argument list changes nothing.
            Result result = Result.Success;
            if(p_objCarrierKey.Length > 0) {
                IAccountTradeWaste objAccountTradeWaste = base.CompList.GetByID(this.m_ACCOUNTTRADEWASTE) as IAccountTradeWaste;
                if(objAccountTradeWaste != null) {
                    objAccountTradeWaste.TrailerReg = Converter.CastToInt(p_objCarrierKey[0]);
                    result += LoadTrailerReg();
                }
                else {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create Account Waste object in OnCloseTrailerPopup()");
                }
            }
            return result;            
        }

        /// <summary>
        /// opens an account Waste Result
        /// </summary>
        /// <returns></returns>
        public Result OnClickNewSampleResults() {
            // Prepares the sample result modal for a new entry. The shared result component is
            // cleared so the modal starts empty. If the component is missing, nothing opens and no
            // error is added.
            Result result = Result.Success;     
            this.SaveStateValue(m_SVPAGETOOPEN, "AccountTradeWasteSampleResults");
            // Storing "1" makes OnClickSaveSampleResults take its add branch, because it sends
            // only keys above 1 to the update handler; PageToOpen marks the modal so InitialLoad
            // does not build the main page there.
            this.SaveStateValue(m_SVACCOUNTWASTERESULTKEY, "1");
            
            IAccountWasteResult objAccountWasteResult = base.CompList.GetByID(m_ACCOUNTWASTERESULT) as IAccountWasteResult;
            if(objAccountWasteResult != null) {
                result += objAccountWasteResult.Clear();
                if(result.IsSuccess) {
                    result += this.OpenModalWindow(base.PagePath + "/AccountTradeWasteSampleResults.aspx"
                        , 300, 336, "Sample Results");
                }
            }
            return result;
        }

        /// <summary>
        /// Sends a Account Waste Result to the modal window to be edited.
        /// </summary>
        /// <param name="p_objUpdatedResultKeys"></param>
        /// <returns></returns>
        public Result OnClickChangeSampleResults(params object[] p_objUpdatedResultKeys) {
            Result result = Result.Success;
            // The first argument is the grid row's gcAccountWasteResultID, the auto-numbered
            // column that starts at 100. It is the value copied into the component's key and
            // stored for the save handler, so an edited row always routes to the update branch
            // there.
            if(p_objUpdatedResultKeys.Length > 0 && p_objUpdatedResultKeys != null) {
                object objDataTableState =  this.GetStateValue(m_SVACCOUNTWASTERESULTSDataTable);
                if(objDataTableState != null) {
                    DataTable dtAccountWasteResults = objDataTableState as DataTable;
                    if(dtAccountWasteResults != null) {
                        IAccountWasteResult objAccountWasteResult = base.CompList.GetByID(m_ACCOUNTWASTERESULT) as IAccountWasteResult;
                        if(objAccountWasteResult != null) {
                            // For example, clicking the first loaded sample row passes 100. The
                            // filter "gcAccountWasteResultID = 100" finds that row, and the
                            // component's AccountWasteResultKey becomes 100 rather than the loaded
                            // key held in gcAccountWasteResultKey.
                            DataRow[] rows = dtAccountWasteResults.Select("gcAccountWasteResultID = " + Converter.CastToInt(p_objUpdatedResultKeys[0]));
                            if(rows.Length > 0) {
                                // The component is cleared before the row is copied in, so fields
                                // not set below do not carry over from an earlier edit.
                                result += objAccountWasteResult.Clear();
                                if(result.IsSuccess) {  
                                    objAccountWasteResult.AccountWasteResultKey = Converter.CastToInt(rows[0]["gcAccountWasteResultID"]);
                                    objAccountWasteResult.SampleType.Code = Converter.CastToString(rows[0]["gcSampleType"]);
                                    objAccountWasteResult.SampleUnit.Code = Converter.CastToString(rows[0]["gcUnits"]);
                                    objAccountWasteResult.ResultValue = Converter.CastToDouble(rows[0]["gcResult"]);
                                }
                            }
                        }
                        if(result.IsSuccess) {  
                            // The stored key is whatever the component now holds; the modal's save
                            // compares it with 1 to choose between UpDateAccountWasteResult and
                            // OnAddAccountWasteResult.
                            this.SaveStateValue(m_SVACCOUNTWASTERESULTKEY, objAccountWasteResult.AccountWasteResultKey);
                            this.SaveStateValue(m_SVPAGETOOPEN, "AccountTradeWasteSampleResults");
                            result += this.OpenModalWindow(base.PagePath + "/AccountTradeWasteSampleResults.aspx"
                                    , 300, 336, "Sample results");
                        }
                    }
                    else {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to Retrieve DataTable from State in OnClickChangeSampleResults()");
                    }
                }
                else {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to Retrieve value from State in OnClickChangeSampleResults()");
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes Sample Results from the DataTable.
        /// </summary>
        /// <returns></returns>
        public Result OnClickDeleteSampleResults() {
            // Removes a sample row that the user deleted in the grid. Rows loaded from storage
            // (NONE) or edited (UPDATE) are kept and marked DELETE, so the table later passed to
            // ManageAccountTradeWaste still carries them. ADD rows exist only in this table and
            // are removed outright. Either way the row drops out of the grid, whose view filters
            // DELETE rows out.
            Result result = Result.Success;     
            object objDataTableState =  this.GetStateValue(m_SVACCOUNTWASTERESULTSDataTable);
            if(objDataTableState != null) {
                DataTable dtSampleResults = objDataTableState as DataTable;                
                if(dtSampleResults != null) {
                    GridState gsSampleResults = this.GetControlValueContaining("gdSampleResults") as GridState;
                    if(gsSampleResults != null) {
                        // Only the first key in the grid's DeletedKeys is handled, so one call
                        // deletes one row.
                        int iKeyToDelete = Converter.CastToInt(gsSampleResults.DeletedKeys[0]);
                        DataRow[] rows = dtSampleResults.Select("gcAccountWasteResultID = " + iKeyToDelete 
                            + "AND gcSampleRowStatus <> 'DELETE'");
                        if(rows.Length > 0) {                            
                            if(Converter.CastToString(rows[0]["gcSampleRowStatus"]) == "NONE" 
                                || Converter.CastToString(rows[0]["gcSampleRowStatus"]) == "UPDATE") {
                                // For example, a NONE row with ID 100 becomes DELETE and stays in
                                // the table, while an ADD row with ID 102 is removed by the else
                                // branch.
                                rows[0]["gcSampleRowStatus"] = "DELETE";
                            }
                            else {
                                dtSampleResults.Rows.Remove(rows[0]);
                            }
                            // The changed table is stored back so the next request works from the
                            // version with the deletion.
                            this.SaveStateValue(m_SVACCOUNTWASTERESULTSDataTable, dtSampleResults);  
                        }
                    }
                    else {
                        result += new Result(this, ResultCodesApplet.NULLControl, ResultSeverity.Error, "Unable to Find Grid in OnClickDeleteSampleResults()");
                    }
                }
                else {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to Find DataTable in OnClickDeleteSampleResults()");
                }
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to Retrieve State Value in SetDefaultValues()");
            }
            return result;            
        }
        
        /// <summary>
        /// Save the Modal Window.
        /// </summary>
        /// <returns></returns>
        public Result OnClickSaveSampleResults() {
            // Closes the sample result modal and names the parent handler to run. A stored key
            // above 1 means an existing grid row is being edited, so 101, for example, calls
            // UpDateAccountWasteResult with 101. The "1" stored by OnClickNewSampleResults calls
            // OnAddAccountWasteResult instead. Nothing happens when page validation fails or when
            // no key is in state.
            Result result = Result.Success;
            if(ValidatePageControls()) {
                object objAccountTradeWasteResultKey = this.GetStateValue(m_SVACCOUNTWASTERESULTKEY);
                if(objAccountTradeWasteResultKey != null) {
                    int iAccountTradeWasteResultKey = Converter.CastToInt(objAccountTradeWasteResultKey);
                    if(iAccountTradeWasteResultKey > 1) {
                        result += base.CloseModalView("UpDateAccountWasteResult", iAccountTradeWasteResultKey);
                    }
                    else {
                        result += base.CloseModalView("OnAddAccountWasteResult", null);
                    }
                }
            }
            return result;            
        }

        /// <summary>
        /// Updates a account trade waste result in the grid..
        /// </summary>
        /// <param name="p_objTradeWasteResultKeyToUpdate"></param>
        /// <returns></returns>
        public Result UpDateAccountWasteResult(params object[] p_objTradeWasteResultKeyToUpdate) {
            // Copies the edited sample type, unit and value from the shared result component into
            // the row whose gcAccountWasteResultID matches the key. The table is stored back in
            // state and the posted grid state is refilled from a view that hides DELETE rows.
            Result result = Result.Success;
            if(p_objTradeWasteResultKeyToUpdate.Length > 0 && p_objTradeWasteResultKeyToUpdate != null) {
                int iAccountTradeWasteResultKey = Converter.CastToInt(p_objTradeWasteResultKeyToUpdate[0]);
                object objDataTableState =  this.GetStateValue(m_SVACCOUNTWASTERESULTSDataTable);
                if(objDataTableState != null) {
                    DataTable dtAccountTradeWasteResults = objDataTableState as DataTable;
                    
                    if (dtAccountTradeWasteResults != null) {
                        IAccountWasteResult objAccountWasteResult = base.CompList.GetByID(m_ACCOUNTWASTERESULT) as IAccountWasteResult;
                        if(objAccountWasteResult != null) {
                            GridState dgSampleResults = this.GetControlValueContaining("gdSampleResults") as GridState;
                            if(dgSampleResults != null) {
                                DataRow[] rows = dtAccountTradeWasteResults.Select("gcAccountWasteResultID = " + iAccountTradeWasteResultKey); 
                                rows[0]["gcSampleType"] = objAccountWasteResult.SampleType.Code;
                                rows[0]["gcUnits"] = objAccountWasteResult.SampleUnit.Code;
                                rows[0]["gcResult"] = objAccountWasteResult.ResultValue;                               
                               
                                // A NONE row becomes UPDATE and an UPDATE row stays UPDATE. An ADD
                                // row keeps ADD so the save still treats it as new rather than as
                                // a change to a stored row.
                                if(Converter.CastToString(rows[0]["gcSampleRowStatus"]) == "NONE" 
                                    || Converter.CastToString(rows[0]["gcSampleRowStatus"]) == "UPDATE") {
                                    rows[0]["gcSampleRowStatus"] = "UPDATE"; 
                                }

                                this.SaveStateValue(m_SVACCOUNTWASTERESULTSDataTable, dtAccountTradeWasteResults);

                                // The RowFilter changes only what the grid receives; DELETE rows
                                // stay in the table for the save.
                                dtAccountTradeWasteResults.DefaultView.RowFilter = "gcSampleRowStatus <> 'DELETE'";
                                result += dgSampleResults.AddData(dtAccountTradeWasteResults.DefaultView);   
                            }
                            else {
                                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve Grid State in UpDateAccountWasteResult()");
                            }
                        }
                        else {
                                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve Account Trade Waste object in UpDateAccountWasteResult()");
                        }
                    }
                    else {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve DataTable in UpDateAccountWasteResult()");                        
                    }
                }
                else {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve state value in UpDateAccountWasteResult()");                    
                }
            }
            return result;            
        }

        /// <summary>
        /// Add a new Account Waste Result to the grid.
        /// </summary>
        /// <returns></returns>
        public Result OnAddAccountWasteResult() {
            // Appends the values held in the shared result component as a new ADD row. The
            // component is cleared after its values are copied. The table then goes back to state
            // and the grid is refilled without DELETE rows.
            Result result = Result.Success;

            object objDataTableState =  this.GetStateValue(m_SVACCOUNTWASTERESULTSDataTable);
            if(objDataTableState != null) {
                DataTable dtAccountWasteResults = objDataTableState as DataTable;
                if(dtAccountWasteResults != null) {             
                    IAccountWasteResult objAccountWasteResult = base.CompList.GetByID(m_ACCOUNTWASTERESULT) as IAccountWasteResult;
                    if(objAccountWasteResult != null) {
                        GridState dgSampleResults = this.GetControlValueContaining("gdSampleResults") as GridState;
                        if(dgSampleResults != null) {
                            if(result.IsSuccess) {                                    	
                                // Only five values are given. The sixth column,
                                // gcAccountWasteResultID, fills itself from its auto-increment
                                // counter: after loaded rows 100 and 101 the new row gets 102, and
                                // that number is the key later edits and deletes use.
                                dtAccountWasteResults.Rows.Add(new Object[] {  objAccountWasteResult.AccountWasteResultKey
                                                                , objAccountWasteResult.SampleType.Code
                                                                , objAccountWasteResult.SampleUnit.Code
                                                                , objAccountWasteResult.ResultValue    
                                                                , "ADD"});
                            }
                            if(result.IsSuccess) { 
                                // The clear has to come after the row is built, since the row
                                // values are read from this same component.
                                result += objAccountWasteResult.Clear();
                            }
                            if(result.IsSuccess) {                                    
                                                                
                                this.SaveStateValue(m_SVACCOUNTWASTERESULTSDataTable, dtAccountWasteResults);
                                dtAccountWasteResults.DefaultView.RowFilter = "gcSampleRowStatus <> 'DELETE'";
                                result += dgSampleResults.AddData(dtAccountWasteResults.DefaultView);  
                            }                     
                        }
                        else {
                            result += new Result(this, ResultCodesApplet.NULLControl, ResultSeverity.Error, "Unable to retrieve Grid State in OnAddAccountWasteResult()");
                        }
                    }
                    else {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve Account Trade Waste component in OnAddAccountWasteResult()");
                    }
                }
                else {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve DataTable in OnAddAccountWasteResult()");
                }
            }
            return result;            
        }
        
        /// <summary>
        /// Updates the Departure and Arrival Times with Late Fee Checkbox.
        /// </summary>
        /// <returns></returns>
        public Result OnTextChangeDepartureTime() {
            // Arrival and departure times are compared with the site's operation hours in
            // ProcessDepartureTimeChange.
            Result result = Result.Success;
            result += this.ProcessDepartureTimeChange();
            return result;            
        }

        /// <summary>
        /// Loads Account TW vehicle reg results.
        /// </summary> 
        /// <returns></returns>
        public Result onTextChangeCarrier() {
            Result result = Result.Success;

            // Looks up the typed carrier registration. A key above 1 is applied exactly as a
            // selection from the search popup would be, and then the gross weight is checked
            // against the vehicle limit. Otherwise the invalid-registration message is attached to
            // the carrier box, since passing a control ID makes DisplayMessage set a validation
            // message instead of opening a box. A failed lookup skips both branches.
            int iCarrierKey = NullDefault.IntDefault;
            result += this.ValidateTWVehicleReg(ref iCarrierKey, "ebCarrierRegistration");  
            if(result.IsSuccess) {   
                if(iCarrierKey > 1) {
                    result += this.OnCloseCarrierPopup(iCarrierKey);

                    if(result.IsSuccess) {
                        result += this.onTextChangeGross();
                    }
                }
                else {
                    result += this.DisplayMessage("InvalidCarrierReg", GetDecoratedName("ebCarrierRegistration"), null);
                }
            }
            return result;
        }

        /// <summary>
        /// Loads the Trailer Results.
        /// </summary>
        /// <returns></returns>
        public Result onTextChangeTrailer() {
            Result result = Result.Success;

            // Same as the carrier handler but for the trailer box; the InvalidCarrierReg message
            // text is reused on the trailer control.
            int iCarrierKey = NullDefault.IntDefault;
            result += ValidateTWVehicleReg(ref iCarrierKey, "ebTrailerRegistration");  
            if(result.IsSuccess) {   
                if(iCarrierKey > 1) {
                    result += OnCloseTrailerPopup(iCarrierKey);

                    if(result.IsSuccess) {
                        result += onTextChangeGross();            
                    }
                }
                else {
                    result += this.DisplayMessage("InvalidCarrierReg", GetDecoratedName("ebTrailerRegistration"), null);
                }
            }            
            return result;
        }

        /// <summary>
        /// Checks Gross amount against the Vehicle Gross amount.
        /// </summary>
        /// <returns></returns>
        public Result onTextChangeGross() {
            // Takes the weight limit from the truck registration when it has a key above 0,
            // otherwise from the trailer registration loaded by key. The ExceedsGVM message shows
            // only when a limit was found, is positive and is below the gross: a GrossMax of 20
            // with a gross of 22.5 warns, while a GrossMax of 0 never warns. The gross itself is
            // left as entered.
            Result result = Result.Success;
            IAccountTradeWaste objAccountTradeWaste = base.CompList.GetByID(m_ACCOUNTTRADEWASTE) as IAccountTradeWaste;
            if(objAccountTradeWaste != null) {                
                ITWVehicleRegCollection objTWVehicleRegs = ServerApplication.NewComponent(m_TWVEHICLEREGSMoniker, base.CurrentUser) as ITWVehicleRegCollection;
                if(objTWVehicleRegs != null) {                    
                    double dGrossMax = NullDefault.DoubleDefault;
                    if(objAccountTradeWaste.TWVehicleReg.TWVehicleRegKey > 0) {
                        dGrossMax = objAccountTradeWaste.TWVehicleReg.GrossMax;
                    }
                    else if(objAccountTradeWaste.TrailerReg > 0) {
                        // The trailer is held only as a key, so a registration object is created
                        // and loaded here to read its GrossMax.
                        ITWVehicleReg objTWVehicleReg = this.NewComponent("Welririx.Billing.TWVehicleReg", base.CurrentUser) as ITWVehicleReg;
                        if(objTWVehicleReg != null) {
                            objTWVehicleReg.TWVehicleRegKey = objAccountTradeWaste.TrailerReg;
                            result += objTWVehicleReg.LoadByKey();
                            if(result.IsSuccess) {
                                dGrossMax = objTWVehicleReg.GrossMax;
                            }
                        }
                        else {
                            result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create TWVehicleReg object in onTextChangeGross()");
                        }
                    }
                    if(dGrossMax != NullDefault.DoubleDefault && objAccountTradeWaste.Gross > dGrossMax && dGrossMax > 0) {
                        result += this.DisplayMessage("ExceedsGVM", NullDefault.StringDefault, null);
                    }
                }
                else {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create TWVehicleReg object in onTextChangeGross()");                    
                }
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve Account Trade Waste object in onTextChangeGross()");                                
            }
            return result;
        }
        
        /// <summary>
        /// Save Account Waste Information.
        /// </summary>
        /// <returns></returns>
        public Result OnSaveAccountTradeWaste() {
            // Saves the docket. Only when the data passed validation does it show the saved
            // message and then call this same applet as a child with the saved key and true. Those
            // are the arguments InitView(object, bool) takes to show a record as a view page
            // without next and previous buttons. Invalid data leaves the window open with the
            // messages raised during validation.
            Result result = Result.Success;
            
            bool bisValidData = NullDefault.BoolDefault;
            result += this.SaveAccountTradeWaste(out bisValidData);
            if(result.IsSuccess) {
                if(bisValidData) {
                    result += this.DisplayMessage("SavedSuccessFully", NullDefault.StringDefault, null);
                    IAccountTradeWaste objAccountTradeWaste = base.CompList.GetByID(m_ACCOUNTTRADEWASTE) as IAccountTradeWaste;
                    if(result.IsSuccess) {
                        result = this.CallChildApplet("Welririx.Billing.ManageAccountTradeWasteInformationApplet", null, objAccountTradeWaste.AccountTradeWasteKey, true);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Saves the account trade waste and closes the window.
        /// </summary>
        /// <returns></returns>
        public Result OnSaveAccountTradeWasteAndClose() {
            // Same save path as OnSaveAccountTradeWaste. A valid save closes the modal view
            // instead of reopening the record, and invalid data keeps it open.
            Result result = Result.Success;
            
            bool bisValidData = NullDefault.BoolDefault;
            result += this.SaveAccountTradeWaste(out bisValidData);
            if(result.IsSuccess) {
                if(bisValidData) {
                    result += this.CloseModalView();           
                }
            }
            return result;
        }

        #endregion

        #region WebTab1 Controls Event

        public override Result InfoNextButtonClicked(object p_iAccountTradeWasteKey, bool p_bIswinClosed) {
            // After the base moves to the next record, an empty key string means there is nothing
            // to move to and nothing else happens. Otherwise the new record is loaded and the
            // information control is swapped in again. Edit permissions then follow the billed
            // flag, and the address, waste-type grid and sample-result grid are rebuilt from the
            // freshly loaded state tables. PerformToWindow is set only when every step succeeded.
            Result result = Result.Success;
            result += base.InfoNextButtonClicked(p_iAccountTradeWasteKey, p_bIswinClosed);
            if(Converter.CastToString(p_iAccountTradeWasteKey) != NullDefault.StringDefault) {
                // Moving to another record while the user is editing saves the current one first
                // through the update rule.
                if(result.IsSuccess && Converter.CastToString(this.GetStateValue(m_SVACTIONSTATE)) == "EDIT") {
                    result += this.DefaultUpdateRule();
                }
                if(result.IsSuccess) {
                    // LoadComponents replaces all three state tables, so any unsaved rows of the
                    // previous record are gone after this point.
                    result += this.LoadComponents(Converter.CastToInt(p_iAccountTradeWasteKey));
                }

                if(result.IsSuccess) {                                                                           
                    result += this.SwapView(m_ACCOUNTTRADEWASTEUserControl, base.PagePath + "/AccountTradeWasteInformation.ascx");                
                }                
                if(result.IsSuccess) {
                    IAccountTradeWaste objAccountTradeWaste = base.CompList.GetByID(m_ACCOUNTTRADEWASTE) as IAccountTradeWaste;
                    if(objAccountTradeWaste != null) {
                        // A billed record gets DisabledCanEdit false on its edit controls and an
                        // unbilled one gets true. The same controls are then disabled either way,
                        // so the record opens with its controls disabled.
                        result += SetDisableCanEdit(!objAccountTradeWaste.IsBilled);                            
                        if(result.IsSuccess) {
                            result += DisablePageControls(false);
                        }
                        if(result.IsSuccess) {
                            string sActionState = Converter.CastToString(this.GetStateValue(m_SVACTIONSTATE));
                            // Still editing here means the update rule refused the save; the
                            // record moved to opens in view mode all the same.
                            if(sActionState == "EDIT") {
                                base.DefaultUpdateRule();
                                this.SaveStateValue(m_SVACTIONSTATE, "UPDATE");
                            }
                        }
                        // The late fee amount and nominated fee boxes are shown for late-fee
                        // records; for other records their visibility is not changed here.
                        if(objAccountTradeWaste.IsLateFee) {
                            result += IsLateFeeChecked(true);
                        }
                    }
                    else { 
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve Account Trade Waste object in InfoNextButtonClicked()");
                    }
                }
                if(result.IsSuccess) {
                    result += this.LoadAddressField();
                }
                if(result.IsSuccess) {
                    result += this.RenderWasteTypeGrid();
                }
                if(result.IsSuccess) {
                    result += LoadSampleResultGrid();
                }
                if(result.IsSuccess) {
                    this.PerformToWindow = true;
                }
            }
            return result;
        }

        public override Result InfoPreviousButtonClicked(object p_iAccountTradeWasteKey, bool p_bIswinClosed) {
            // Handles a move to the previous record with the same steps as the next-record
            // handler. These include saving a record left in EDIT state first and forcing view
            // mode afterwards.
            Result result = Result.Success;
            result += base.InfoPreviousButtonClicked(p_iAccountTradeWasteKey, p_bIswinClosed);
            if(Converter.CastToString(p_iAccountTradeWasteKey) != NullDefault.StringDefault) {
                if(result.IsSuccess && Converter.CastToString(this.GetStateValue(m_SVACTIONSTATE)) == "EDIT") {
                    result += this.DefaultUpdateRule();
                }
                if (result.IsSuccess) {
                    result += this.LoadComponents(Converter.CastToInt(p_iAccountTradeWasteKey));
                }
                if (result.IsSuccess) {
                    result += this.SwapView(m_ACCOUNTTRADEWASTEUserControl, base.PagePath + "/AccountTradeWasteInformation.ascx");
                }
                if(result.IsSuccess) {
                    IAccountTradeWaste objAccountTradeWaste = base.CompList.GetByID(m_ACCOUNTTRADEWASTE) as IAccountTradeWaste;
                    if(objAccountTradeWaste != null) {
                        result += SetDisableCanEdit(!objAccountTradeWaste.IsBilled);                            
                        if(result.IsSuccess) {
                            result += DisablePageControls(false);
                        }
                        if (objAccountTradeWaste.IsLateFee) {
                            result += IsLateFeeChecked(true);
                        }
                        if(result.IsSuccess) {
                            string sActionState = Converter.CastToString(this.GetStateValue(m_SVACTIONSTATE));
                            if(sActionState == "EDIT") {
                                base.DefaultUpdateRule();
                                this.SaveStateValue(m_SVACTIONSTATE, "UPDATE");
                            }
                        }
                    }
                    else { 
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve Account Trade Waste object in InfoNextButtonClicked()");
                    }                                    
                }
                if(result.IsSuccess) {
                    result += this.LoadAddressField();
                }
                if(result.IsSuccess) {
                    result += this.RenderWasteTypeGrid();
                }
                if(result.IsSuccess) {
                    result += this.LoadSampleResultGrid();
                }
                if(result.IsSuccess) {
                    this.PerformToWindow = true;                    
                }                            
            }
            return result;
        }

        /// <summary>
        /// Opens the charge to account window.
        /// </summary>
        /// <returns></returns>
        public Result OnClickBillToAccount() {
            // Opens the account number search seeded with the docket's current account number;
            // OnCloseAccountNumberPopup handles the choice.
            Result result = Result.Success;
            IAccountTradeWaste objAccountTradeWaste = base.CompList.GetByID(m_ACCOUNTTRADEWASTE) as IAccountTradeWaste;
            if(objAccountTradeWaste != null) {
                result += base.CallChildApplet(m_ACCOUNTNUMBERPOPUPApplet,
                                    new EventDelegate(this.OnCloseAccountNumberPopup), objAccountTradeWaste.Account.Number);
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve Account Trade Waste object in OnClickBillToAccount()");
            }
            return result;
        }

        /// <summary>
        /// Loads the Account by the retrieved account key.
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        public Result OnCloseAccountNumberPopup(params object[] keys) {
            // The first argument is expected to be the search grid's state, and the account whose
            // key is that grid's selected key is loaded. A null or empty argument list means the
            // search closed without a choice.
            Result result = Result.Success;
            
            if(keys != null && keys.Length > 0) {
                GridState objGridState = keys[0] as GridState;
                if(objGridState != null) {
                    result += this.LoadAccount(Converter.CastToInt(objGridState.SelectedKey));                   
                }
                else {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to find Grid State in OnCloseAccountNumberPopup()");                    
                }
            }
            return result;
        }
        #endregion       
   
        #region WebTab2 Controls Events
        
        public override Result DefaultUpdateRule() {
            // Runs the full save. Only if the data was valid and the save succeeded does the base
            // update rule run and UPDATE get recorded as the action state. When validation fails,
            // the state stays EDIT, which the navigation handlers then see.
            Result result = Result.Success;
            if(ValidatePageControls()) {
                bool bisValidData = NullDefault.BoolDefault;
                result += this.SaveAccountTradeWaste(out bisValidData);
                if(bisValidData) {
                    if(result.IsSuccess) {
                        result += base.DefaultUpdateRule();
                        if(result.IsSuccess) {
                            this.SaveStateValue(m_SVACTIONSTATE, "UPDATE");                            
                        }
                    }
                }   
            }
            return result;
        }

        public override Result InfoEditButtonClicked(string editID) {
            // Marks the applet as editing; the navigation handlers use this EDIT value to save
            // before leaving the record.
            Result result = Result.Success;
            result += base.InfoEditButtonClicked(editID);
            if(result.IsSuccess) {
                this.SaveStateValue(m_SVACTIONSTATE, "EDIT");
            }
            return result;
        }

        #endregion

        #region Waste Types UCC Event

        /// <summary>
        /// Populates the window and sets the user control
        /// </summary>
        /// <param name="p_objUpdatedWasteTypeKeys"></param>
        /// <returns></returns>   
        public Result OnClickChangeWasteType(params object[] p_objUpdatedWasteTypeKeys) {
            // Copies the clicked waste-type row, found by its gcTradeWasteFieldkey, into the
            // shared waste component for the waste type modal. The field key is stored as the key
            // to update, so OnClickSaveWasteType later routes the save to UpDateWasteType when it
            // is above 1. The modal is opened at the end of this handler.
            Result result = Result.Success;
            if(p_objUpdatedWasteTypeKeys.Length > 0 && p_objUpdatedWasteTypeKeys != null) {

                object objDataTableState =  this.GetStateValue(m_SVWASTETYPESDataTable);
                if(objDataTableState != null) {
                    DataTable dtWasteType = objDataTableState as DataTable;
                    if(dtWasteType != null) {

                        IAccountWaste objAccountWaste = base.CompList.GetByID(m_ACCOUNTWASTE) as IAccountWaste;
                        if(objAccountWaste != null) {
                            DataRow[] rows = dtWasteType.Select("gcTradeWasteFieldkey = " + Converter.CastToInt(p_objUpdatedWasteTypeKeys[0]));
                            if(rows.Length > 0) {
                                result += objAccountWaste.Clear();
                                if(result.IsSuccess) {                                
                                    objAccountWaste.TradeWasteField.TradeWasteFieldKey = Converter.CastToInt(rows[0]["gcTradeWasteFieldkey"]);
                                    objAccountWaste.AccountWasteKey = Converter.CastToInt(rows[0]["gcAccountWasteKey"]);
                                    objAccountWaste.TradeWasteField.TradeWasteType.Code = Converter.CastToString(rows[0]["gcType"]);
                                    objAccountWaste.TradeWasteField.TradeWasteType.Description = Converter.CastToString(rows[0]["gcDescription"]);
                                    objAccountWaste.TradeWasteField.TradeWasteType.EPACategory = Converter.CastToString(rows[0]["gcEPACat"]);                                    
                                    objAccountWaste.EPANumber = Converter.CastToString(rows[0]["gcEPACart"]);                                    
                                    objAccountWaste.NPNumber = Converter.CastToString(rows[0]["gcNonPres"]);                                    
                                    // gcNet is a string column, so the net is converted back to a
                                    // double here.
                                    objAccountWaste.Net = Converter.CastToDouble(rows[0]["gcNet"]);   
                                }
                            }
                        }  
                        if(result.IsSuccess) {                                
                            this.SaveStateValue(m_SVWASTEKEYTOUPDATE, objAccountWaste.TradeWasteField.TradeWasteFieldKey);                                
                            // In UPDATE mode LoadWasteTypeGrid refreshes the stored list of
                            // not-yet-used waste types without opening any page, leaving the
                            // window to be opened below.
                            result += LoadWasteTypeGrid(false, "UPDATE");                                
                        }
                        if(result.IsSuccess) {
                            this.SaveStateValue(m_SVPAGETOOPEN, "AccountTWWasteTypes");
                            result += base.OpenModalWindow(base.PagePath + "/WasteTypes.aspx", 570, 465, "Trade Waste Types");
                        }
                    }
                    else {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to find DataTable in OnClickChangeWasteType()");
                    }
                }
                else {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to find State values in OnClickChangeWasteType()");                
                }
            }
            return result;
        }

        /// <summary>
        /// Saves the contents of the window, and prepares the user control to be closed.
        /// </summary>
        /// <returns></returns>   
        public Result OnClickSaveWasteType() {
            // Requires a value in at least one of the ebEPACert and ebNonPres boxes. With both
            // empty, the EPAorNPNRequired message shows and the modal stays open.
            Result result = Result.Success;
            if (ValidatePageControls()) {
                object objWasteTypeKeyToUpdate = this.GetStateValue(m_SVWASTEKEYTOUPDATE);
                if(objWasteTypeKeyToUpdate != null) {
                    string EPAValue = Converter.CastToString(this.GetControlValueContaining("ebEPACert"));
                    string NPNValue = Converter.CastToString(this.GetControlValueContaining("ebNonPres"));

                    if(EPAValue == NullDefault.StringDefault && NPNValue == NullDefault.StringDefault) {
                        result += this.DisplayMessage("EPAorNPNRequired", NullDefault.StringDefault, null);
                    }
                    else {

                        int iTradeWasteFieldKey = Converter.CastToInt(objWasteTypeKeyToUpdate);
                        // A stored key above 1 closes into UpDateWasteType with that key; the "1"
                        // stored by ShowWasteTypePage closes into OnAddWasteType.
                        if(iTradeWasteFieldKey > 1) {
                            result += base.CloseModalView("UpDateWasteType", iTradeWasteFieldKey);
                        }
                        else {
                            result += base.CloseModalView("OnAddWasteType", null);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Removes the waste-type row that the user deleted in the grid. The row key is the grid's
        /// first deleted key, not the method arguments. NONE and UPDATE rows are kept and marked
        /// DELETE, and ADD rows are removed, following the same rule as sample results.
        /// </summary>
        public Result OnDeleteWasteType(params object[] p_objDeletedTradeWasteFieldKeys) {
            Result result = Result.Success;

            object objDataTableState =  this.GetStateValue(m_SVWASTETYPESDataTable);
            if(objDataTableState != null) {
                DataTable dtWasteTypes = objDataTableState as DataTable;
                if(dtWasteTypes != null) {
                    GridState gsWasteTypes = this.GetControlValueContaining("gdWasteTypes") as GridState;
                    if(gsWasteTypes != null) {
                        int iKeyToDelete = Converter.CastToInt(gsWasteTypes.DeletedKeys[0]);
                        DataRow[] rows = dtWasteTypes.Select("gcTradeWasteFieldkey = " + iKeyToDelete + "AND gcRowStatus <> 'DELETE'");
                        if(rows.Length > 0) {
                            // The net is read before the row is changed or removed, because a
                            // removed row can no longer be read.
                            double dDeletedNetVal = Converter.CastToDouble(rows[0]["gcNet"]);                            

                            if(Converter.CastToString(rows[0]["gcRowStatus"]) == "NONE" 
                                || Converter.CastToString(rows[0]["gcRowStatus"]) == "UPDATE") {
                                rows[0]["gcRowStatus"] = "DELETE";
                            }
                            else {
                                dtWasteTypes.Rows.Remove(rows[0]);
                            }

                            double dNetTotal = Converter.CastToDouble(this.GetControlValueContaining("ebNet"));
                            // The ebNet box keeps a running total of the shown rows, so the
                            // deleted row's net is taken off: a total of 18.5 with a deleted row
                            // of 6 leaves 12.5.
                            dNetTotal = dNetTotal - dDeletedNetVal;
                            base.SetControlValueContaining("ebNet", dNetTotal);

                            this.SaveStateValue(m_SVWASTETYPESDataTable, dtWasteTypes);                            
                        }
                    }
                    else {
                        result += new Result(this, ResultCodesApplet.NULLControl, ResultSeverity.Error, "Unable to find GridState in OnDeleteWasteType()");
                    }
                }
                else {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to find DataTable in OnDeleteWasteType()");
                }
            }
            return result;
        }

        public Result UpDateWasteType(params object[] p_objTradeWasteFieldKeyToUpdate) {
            // Writes the edited waste component back into the row with the given field key,
            // including the field key itself, the type details, the EPA and ebNonPres numbers and
            // the net. The table is then stored and the grid refilled without DELETE rows.
            Result result = Result.Success;
            if(p_objTradeWasteFieldKeyToUpdate.Length > 0 && p_objTradeWasteFieldKeyToUpdate != null) {
                int iTradeWasteFieldKey = Converter.CastToInt(p_objTradeWasteFieldKeyToUpdate[0]);
                object objDataTableState =  this.GetStateValue(m_SVWASTETYPESDataTable);
                if(objDataTableState != null) {
                    DataTable dtWasteTypes = objDataTableState as DataTable;
                    if(dtWasteTypes != null) {
                        IAccountWaste objAccountWaste = base.CompList.GetByID(m_ACCOUNTWASTE) as IAccountWaste;
                        if(objAccountWaste != null) {
                            GridState dgWasteTypes = this.GetControlValueContaining("gdWasteTypes") as GridState;
                            if(dgWasteTypes != null) {
                                DataRow[] rows = dtWasteTypes.Select("gcTradeWasteFieldkey = " + iTradeWasteFieldKey); 
                                rows[0]["gcTradeWasteFieldkey"] = objAccountWaste.TradeWasteField.TradeWasteFieldKey;
                                rows[0]["gcType"] = objAccountWaste.TradeWasteField.TradeWasteType.Code;
                                rows[0]["gcDescription"] = objAccountWaste.TradeWasteField.TradeWasteType.Description;
                                rows[0]["gcEPACat"] = objAccountWaste.TradeWasteField.TradeWasteType.EPACategory;
                                rows[0]["gcNonPres"] = objAccountWaste.NPNumber;                                
                                rows[0]["gcEPACart"] = objAccountWaste.EPANumber;  

                                double dSelectedItemNet = Converter.CastToDouble(rows[0]["gcNet"]);
                                rows[0]["gcNet"] = objAccountWaste.Net;

                                double dNetTotal = Converter.CastToDouble(this.GetControlValueContaining("ebNet"));
                                // The total is adjusted by the difference between old and new net:
                                // with a total of 12.5, an old net of 4 and a new net of 6 it
                                // becomes 14.5.
                                dNetTotal = dNetTotal - dSelectedItemNet + objAccountWaste.Net;
                                base.SetControlValueContaining("ebNet", dNetTotal);                                                              

                                // A NONE or UPDATE row becomes UPDATE, while an ADD row keeps ADD
                                // so it is still saved as new.
                                if(Converter.CastToString(rows[0]["gcRowStatus"]) == "NONE" 
                                    || Converter.CastToString(rows[0]["gcRowStatus"]) == "UPDATE") {
                                    rows[0]["gcRowStatus"] = "UPDATE"; 
                                }

                                this.SaveStateValue(m_SVWASTETYPESDataTable, dtWasteTypes);
                                if(result.IsSuccess) {
                                    dtWasteTypes.DefaultView.RowFilter = "gcRowStatus <> 'DELETE'";
                                    result += dgWasteTypes.AddData(dtWasteTypes.DefaultView);     
                                }
                            }
                            else {
                                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to find GridState in UpDateWasteType()");
                            }
                        }
                        else {
                            result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve Account Trade Waste object in UpDateWasteType()");
                        }
                    }
                    else {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to find DataTable in UpDateWasteType()");
                    }
                }
            }
            return result;
        }

        public Result OnAddWasteType() {
            // Appends the waste type edited in the modal as a new ADD row with all nine columns in
            // table order, then refreshes the grid and the ebNet total.
            Result result = Result.Success;
            DataTable dtWasteTypes = this.GetStateValue(m_SVWASTETYPESDataTable) as DataTable;
             
            if(dtWasteTypes != null) {                                                         
                IAccountWaste objAccountWaste = base.CompList.GetByID(m_ACCOUNTWASTE) as IAccountWaste;
                if(objAccountWaste != null) {                    
                    GridState dgWasteTypes = this.GetControlValueContaining("gdWasteTypes") as GridState;
                    if(dgWasteTypes != null) {
                        
                        if(result.IsSuccess) { 
                            // When the component has no field key above 1, for example when only a
                            // type code was filled in from the picker, its code is matched against
                            // the allowed fields to find the key before the row is built.
                            if(objAccountWaste.TradeWasteField.TradeWasteFieldKey <= 1) {
                                result += LoadSelectedTradeWasteType();                                            
                            }
                            dtWasteTypes.Rows.Add(new Object[] {  objAccountWaste.TradeWasteField.TradeWasteFieldKey
                                                , objAccountWaste.AccountWasteKey
                                                , objAccountWaste.TradeWasteField.TradeWasteType.Code
                                                , objAccountWaste.TradeWasteField.TradeWasteType.Description
                                                , objAccountWaste.TradeWasteField.TradeWasteType.EPACategory                                                 
                                                , objAccountWaste.EPANumber
                                                , objAccountWaste.NPNumber
                                                , objAccountWaste.Net    
                                                , "ADD"});  
                        }

                        // The net is captured before Clear resets the component, so it can still
                        // be added to the total afterwards: a net of 3 with a total of 9 gives 12.
                        double dNet = objAccountWaste.Net;

                        if(result.IsSuccess) {
                            result += objAccountWaste.Clear();
                        }
                        if(result.IsSuccess) {
                            this.SaveStateValue(m_SVWASTETYPESDataTable, dtWasteTypes);                            
                            dtWasteTypes.DefaultView.RowFilter = "gcRowStatus <> 'DELETE'";
                            result += dgWasteTypes.AddData(dtWasteTypes.DefaultView);                                    
                            double dNetTotal;
                            if(result.IsSuccess) {
                                dNetTotal = Converter.CastToDouble(this.GetControlValueContaining("ebNet"));
                                dNet += dNetTotal;
                                base.SetControlValueContaining("ebNet", dNet);
                            }
                        }                            
                    }
                    else {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to find GridState in OnAddWasteType()");
                    }                    
                }
                else {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve Account Waste object in OnAddWasteType()");
                }
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to find DataTable in OnAddWasteType()");
            }
            return result;                                
        }

        /// <summary>
        /// In ADD mode LoadWasteTypeGrid builds the list of waste types not yet on the docket and
        /// opens the waste type page. If the service allows a single type and no rows exist yet,
        /// that type is added directly instead. If the service allows no types,
        /// WasteTypesNotAvailable is shown.
        /// </summary>
        public Result OnClickNewWasteType() {
            Result result = Result.Success;
            result += LoadWasteTypeGrid(false, "ADD");
            return result;
        }

        /// <summary>
        /// This event will open modal window for the Trade Waste Account search.
        /// </summary>
        /// <returns></returns>
        public Result OnClickType() {
            // Opens the list of allowed trade waste types; when PageToOpen is set, InitialLoad
            // fills that list from the dtAccountTWTypes state table.
            Result result = Result.Success;

            result += base.OpenModalWindow(base.PagePath + "/AccountTWTypes.aspx", 570, 465, "Trade Waste Types");

            return result;
        }

        public Result onCloseAccountTWTypes(params object[] p_objAccountWaste) {
            // Receives the waste component passed by onSaveAccountTWTypes and copies its type
            // code, description and EPA category into the ebType, ebDescription and ebEPACat
            // boxes; nothing else from the component is shown.
            Result result = Result.Success;            
            if(p_objAccountWaste.Length > 0) {
                IAccountWaste objAccountWaste = p_objAccountWaste[0] as IAccountWaste;
                base.SetControlValueContaining ("ebType", objAccountWaste.TradeWasteField.TradeWasteType.Code);
                base.SetControlValueContaining ("ebDescription", objAccountWaste.TradeWasteField.TradeWasteType.Description);
                base.SetControlValueContaining ("ebEPACat", objAccountWaste.TradeWasteField.TradeWasteType.EPACategory);
            }
            return result;
        }

        public Result onSaveAccountTWTypes() {
            // Takes the first selected row of the allowed-types grid, loads that trade waste field
            // onto the shared waste component and closes the modal, passing the component on to
            // onCloseAccountTWTypes. With no selection nothing happens. A missing component adds
            // an error, and that error stops the close.
            Result result = Result.Success;
            
            GridState dgAccountTWTypes = this.GetControlValueContaining("gdAccountTWWasteTypes") as GridState;
            if(dgAccountTWTypes != null) {
                if(dgAccountTWTypes.SelectedRows.Count > 0) {
                    IAccountWaste objAccountWaste = base.CompList.GetByID(m_ACCOUNTWASTE) as IAccountWaste;
                    if(objAccountWaste != null) {   
                        // The cell is read by the column name set in
                        // CreateAccountTWTypesDataTable, so the two must match.
                        objAccountWaste.TradeWasteField.TradeWasteFieldKey =  Converter.CastToInt(dgAccountTWTypes.SelectedRows[0].Cells["gcAccountTWTradeWasteFieldKey"].Value);                    
                        result += objAccountWaste.TradeWasteField.LoadByKey();
                    }
                    else {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve Account Waste object in onSaveAccountTWTypes()");
                    }
                    if(result.IsSuccess) {
                        result += base.CloseModalView("onCloseAccountTWTypes", objAccountWaste);
                    }
                }
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to find GridState in onSaveAccountTWTypes()");
            }

            return result;
        }

        #endregion    
 
        #region Late Fee Events

        /// <summary>
        /// Opens the line item search to choose the nominated late fee.
        /// </summary>
        /// <returns></returns>            
        public Result OnClickNominatedLateFeePopup() {
            // Opens the line item search with the account-trade, billing-account and one-off
            // options shown; OnNominatedLateFeePopupClose receives its grid state.
            Result result = Result.Success;

            result += this.CallChildApplet("Welririx.Billing.LineItemSearchApplet",
                            new EventDelegate(this.OnNominatedLateFeePopupClose),
                            LineItemSetupTypeIndicator.AccountTrade,
                            NullDefault.StringDefault,
                            true,
                            BillingFamily.BillingAccount,
                            LineItemSetupOneOffOption.One);            
            return result;
        }
    
        /// <summary>
        /// Sets the selected line item as the nominated late fee.
        /// </summary>
        /// <returns></returns>            
        public Result OnNominatedLateFeePopupClose(params object[] p_objLineItemSetup) {
            // Only a GridState first argument with at least one selected row is used. The first
            // selected row's LineItemSetup key becomes the docket's nominated one-off, and
            // ValidateLateFee later requires that key to be above 1. Its code is shown in the
            // ebNominatedLateFee box.
            Result result = Result.Success;

            if(p_objLineItemSetup != null && p_objLineItemSetup.Length > 0 && p_objLineItemSetup[0] is GridState) {
                GridState dgLineItemSetup = p_objLineItemSetup[0] as GridState;
                if(dgLineItemSetup.SelectedRows.Count > 0) {
                    int iLineItemSetupKey = Converter.CastToInt(dgLineItemSetup.SelectedRows[0].Cells["LineItemSetup.LineItemSetupKey"].Value);
                    string strCode = Converter.CastToString(dgLineItemSetup.SelectedRows[0].Cells["LineItemSetup.Code"].Value);
                    IAccountTradeWaste objAccountTradeWaste = base.CompList.GetByID(m_ACCOUNTTRADEWASTE) as IAccountTradeWaste;
                    if(objAccountTradeWaste != null) {
                        objAccountTradeWaste.NominatedOneoff.LineItemSetupKey = iLineItemSetupKey;
                        result += base.SetControlValueContaining("ebNominatedLateFee", strCode);
                    }
                    else {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "");
                    }
                }
            }
            return result;
        }      
       
        #endregion
      
        #region Private
                
        /// <summary>
        /// Loads the account Trade Waste from the account service page.
        /// </summary>
        /// <param name="p_objAccountService"></param>
        /// <returns></returns>
        private Result LoadAccountService(IAccountService p_objAccountService) {
            // Puts the service's account number on the docket and loads the account. LoadAccount
            // uses LoadByKey only for a key above 1 and LoadByID otherwise. The service is copied
            // onto the trade waste only after the account loaded successfully.
            Result result = Result.Success;
            
            IAccountTradeWaste objAccountTradeWaste = base.CompList.GetByID(m_ACCOUNTTRADEWASTE) as IAccountTradeWaste;
            if(objAccountTradeWaste != null) {                                
                objAccountTradeWaste.Account.Number = p_objAccountService.Account.Number;
                result += LoadAccount(objAccountTradeWaste.Account.AccountKey);
                if(result.IsSuccess) {
                    // CopyFrom takes the service as an IComponent, hence the cast.
                    objAccountTradeWaste.AccountService.CopyFrom((IComponent)p_objAccountService);                    
                }
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to Retrieve Account Trade Waste object in CopyAccountService()");
            }
            return result;
        }

        /// <summary>
        /// Controls the visibility of the Late Fee Text box.  True to display.
        /// </summary>
        /// <param name="p_bIsLateFee"></param>
        /// <returns></returns>
        private Result IsLateFeeChecked(bool p_bIsLateFee) {
            // Shows or hides the late fee amount and nominated late fee boxes together through
            // page commands. It does not change the late-fee checkbox or any component value.
            Result result = Result.Success;

            result += base.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebLateFeeAmount"), "Visible", p_bIsLateFee));
            result += base.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebNominatedLateFee"), "Visible", p_bIsLateFee));  

            return result;
        }

        /// <summary>
        /// Compares the Arrivali/Departure time to the hours of operation.  If there is a discrepancy, presents checkbox with Latefee.
        /// </summary>
        /// <returns></returns>
        private Result ProcessDepartureTimeChange() {
            // Finds the operation hours whose DayName matches the arrival day, comparing in upper
            // case against the DayOfWeek name, such as "MONDAY". An arrival before opening or a
            // departure after closing ticks the late-fee box and shows the fee boxes. For example,
            // with hours of 07:00 to 17:00, an arrival at 06:45 is late, while 08:00 to 16:30 is
            // not. Only the first matching day counts, and with no match nothing changes.
            Result result = Result.Success;
            IAccountTradeWaste objAccountTradeWaste = base.CompList.GetByID(m_ACCOUNTTRADEWASTE) as IAccountTradeWaste;
            if(objAccountTradeWaste != null) {
                ITWOperationHoursCollection objTWOperationHourses = ServerApplication.NewComponent(m_TWOPERATIONHOURSMoniker, base.CurrentUser) as ITWOperationHoursCollection;
                if(objTWOperationHourses != null) {                    
                    result += objTWOperationHourses.Load();
                    if(result.IsSuccess) {
                        foreach(ITWOperationHours objTWOperationHours in objTWOperationHourses) {
                            if(objTWOperationHours.DayName.ToUpper() == objAccountTradeWaste.InDateTime.DayOfWeek.ToString().ToUpper()) {
                                if((objAccountTradeWaste.InDateTime.TimeOfDay < objTWOperationHours.OpenTime.TimeOfDay) 
                                    || (objAccountTradeWaste.OutDateTime.TimeOfDay > objTWOperationHours.CloseTime.TimeOfDay)){
                                    // The checkbox state is sent to the browser as a page command;
                                    // the component's late-fee flag is not set here.
                                    result += base.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("chkLateFee"), "checked", true));
                                    result += IsLateFeeChecked(true);                                                               
                                }
                                else {
                                    result += base.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("chkLateFee"), "checked", false));
                                    result += IsLateFeeChecked(false);
                                    // The amount is reset so a fee entered earlier is not kept
                                    // once the times fall back within opening hours.
                                    objAccountTradeWaste.LateFeeAmount = NullDefault.DoubleDefault;       // Clear the value on the box.                          
                                }
                                break;
                            }                            
                        }
                    }
                }
                else {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create Operation Hours object in ProcessDepartureTimeChange()");
                }
            }
            else {        
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve Account Trade Waste object in ProcessDepartureTimeChange()");
            }
            return result;
        }

        /// <summary>
        /// Loads the waste type grid.
        /// </summary>
        /// <param name="bIsLoadingFirstTime"></param>
        /// <param name="p_sWindowOpeningMode"></param>
        /// <returns></returns>
        private Result LoadWasteTypeGrid(bool bIsLoadingFirstTime, string p_sWindowOpeningMode) {
            // Works only when the account service allows at least one trade waste field. With
            // exactly one allowed field and no rows yet, that field becomes an ADD row at once.
            // Otherwise, outside the first load, it stores the list of allowed types not yet on
            // the docket for the type picker and, in ADD mode, opens the waste type page. With no
            // allowed fields, ADD mode shows WasteTypesNotAvailable.
            Result result = Result.Success;
            IAccountTWFieldCollection objAccountTWFields = base.CompList.GetByID(m_ACCOUNTTWFIELDS) as IAccountTWFieldCollection;
            if(objAccountTWFields != null) {      
                if(objAccountTWFields.Count > 0) {
                    object objDataTableState =  this.GetStateValue(m_SVWASTETYPESDataTable);
                    if(objDataTableState != null) {
                        DataTable dtWasteTypes = objDataTableState as DataTable;    
                        if(dtWasteTypes != null) {   
                            // The automatic row is built from a newly created component rather
                            // than the shared one in CompList, so an edit in progress on the
                            // shared component is left alone.
                            IAccountWaste objAccountWaste = ServerApplication.NewComponent(m_ACCOUNTWASTEMoniker, base.CurrentUser) as IAccountWaste;
                            if(objAccountWaste != null) {
                                if(objAccountTWFields.Count == 1 && dtWasteTypes.Rows.Count == 0 ) {
                                    objAccountWaste.TradeWasteField.TradeWasteFieldKey = objAccountTWFields[0].TradeWasteField.TradeWasteFieldKey;
                                    result += objAccountWaste.TradeWasteField.LoadByKey();
                                    if(result.IsSuccess) {                                
                                        dtWasteTypes.Rows.Add(new Object[] {  objAccountWaste.TradeWasteField.TradeWasteFieldKey
                                                                            , objAccountWaste.AccountWasteKey
                                                                            , objAccountWaste.TradeWasteField.TradeWasteType.Code
                                                                            , objAccountWaste.TradeWasteField.TradeWasteType.Description
                                                                            , objAccountWaste.TradeWasteField.TradeWasteType.EPACategory  
                                                                            , objAccountWaste.EPANumber
                                                                            , objAccountWaste.NPNumber
                                                                            , objAccountWaste.Net
                                                                            , "ADD"});
                                        GridState gsWasteType = this.GetControlValueContaining("gdWasteTypes") as GridState;
                                        if(gsWasteType != null) {
                                            // The posted grid state is used when there is one;
                                            // otherwise the grid control found on the page is
                                            // filled, which is what happens when the page is first
                                            // rendered.
                                            gsWasteType.AddData(dtWasteTypes);                                        
                                        }
                                        else {
                                            Grid dgWasteType = this.FindControl("gdWasteTypes") as Grid;
                                            if(dgWasteType != null) {
                                                dgWasteType.AddData(dtWasteTypes);                                        
                                            }
                                        }
                                    }                                                                                                           
                                }
                                else {
                                    // On the first load only the automatic single-type row above
                                    // is wanted, so the picker list is not built.
                                    if(!bIsLoadingFirstTime) {
                                        DataTable dtAccountTWTypes;
                                        result += CreateAccountTWTypesDataTable(out dtAccountTWTypes);

                                        if(result.IsSuccess) {                                
                                            foreach(IAccountTWField objAccountTWField in objAccountTWFields) {
                                                bool bAlreadyExists = NullDefault.BoolDefault;
                                                // A type counts as used when a row with its code
                                                // exists and is not marked DELETE. With allowed
                                                // types A, B and C and rows A (NONE) and B (DELETE),
                                                // for example, the picker offers B and C.
                                                DataRow[] row = dtWasteTypes.Select("gcType = '" + objAccountTWField.TradeWasteField.TradeWasteType.Code + "' AND gcRowStatus <> 'DELETE'");
                                                if(row.Length > 0) {
                                                    bAlreadyExists = true;
                                                }
                                                if(bAlreadyExists == false) {
                                                    dtAccountTWTypes.Rows.Add(new Object[] {objAccountTWField.TradeWasteField.TradeWasteFieldKey
                                                                        , objAccountTWField.TradeWasteField.TradeWasteType.Code
                                                                        , objAccountTWField.TradeWasteField.TradeWasteType.Description});    
                                                }
                                            }
                                        }                                                                            
                                        if(result.IsSuccess) {
                                            this.SaveStateValue(m_SVACCOUNTTWTYPESDataTable, dtAccountTWTypes);        
                                            // In UPDATE mode the list is only stored;
                                            // OnClickChangeWasteType opens the window itself.
                                            if(p_sWindowOpeningMode == "ADD") {
                                                result += ShowWasteTypePage();
                                            }
                                        }
                                    }
                                }                                        
                            }
                            else {
                                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create Account Waste object in LoadWasteTypeGrid()");
                            }
                        }
                        else {
                            result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to find DataTable in LoadWasteTypeGrid()");
                        }
                    }
                }
                else if(p_sWindowOpeningMode == "ADD") {
                    result += this.DisplayMessage("WasteTypesNotAvailable", NullDefault.StringDefault, null);
                }
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve Account TWFields object in LoadWasteTypeGrid()");
            }
            return result;
        }
        
        /// <summary>
        /// Adds a waste type to the grid.
        /// </summary>
        /// <returns></returns>
        private Result ShowWasteTypePage() {
            // Stores "1" as the waste key so OnClickSaveWasteType routes the save to
            // OnAddWasteType, and marks the modal page. The shared waste component is cleared
            // before the 570 by 465 waste type window opens. A missing component opens nothing.
            Result result = Result.Success;
            
            this.SaveStateValue(m_SVPAGETOOPEN, "AccountTWWasteTypes");
            this.SaveStateValue(m_SVWASTEKEYTOUPDATE, "1");
 
            IAccountWaste objAccountWaste = base.CompList.GetByID(m_ACCOUNTWASTE) as IAccountWaste;
            if(objAccountWaste != null) {
                result += objAccountWaste.Clear();
                if(result.IsSuccess) {
                    result += base.OpenModalWindow(base.PagePath + "/WasteTypes.aspx", 570, 465, "Trade Waste Types");
                }
            }
            return result;
        }

        /// <summary>
        /// Displays messages
        /// </summary>
        /// <param name="p_sMessageID"></param>
        /// <param name="p_sControlId"></param>
        /// <returns></returns> 
        private Result DisplayMessage(string p_sMessageID, string p_sControlId, EventDelegate p_eDelegate) {
            // Loads the localised text for the message ID. When the control ID is
            // NullDefault.StringDefault, a message box titled "Service Definition" opens, using
            // the delegate-aware form when a delegate is given. Otherwise the text is attached to
            // that control as a validation message. Any failure adds a FAILEDOperation error on
            // top of the one already in the result.
            Result result = Result.Success;
            string strMsgToDisplay = NullDefault.StringDefault;
            result += ServerApplication.Strings.LoadLocalString(ref strMsgToDisplay, this, p_sMessageID);
            if(result.IsSuccess) {
                if(p_sControlId == NullDefault.StringDefault) {
                    string sTitle = "Service Definition";
                    if(p_eDelegate != null) {
                        result += base.OpenMessageBox(strMsgToDisplay, CmdShowMessageBox.MessageBoxType.OkClose, sTitle, NullDefault.StringDefault, p_eDelegate, CmdShowMessageBox.MessageBoxButton.Yes);
                    }
                    else {
                        result += VisualApplet.OpenMessageBox(sTitle, strMsgToDisplay, base.Page);
                    }
                } 
                else {                    
                    result += base.Page.AddCommand(new CmdSetValidationMsg(p_sControlId, strMsgToDisplay));
                }
                if(!result.IsSuccess) {
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Display Message failed in DisplayMessage()."); 
                }
            }
            else {
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to read resource file in DisplayMessage()."); 
            }
            return result;
        }

        /// <summary>
        /// LOads Component to do work
        /// </summary>
        /// <param name="p_iAccountTradeWasteKey"></param>
        /// <returns></returns> 
        private Result LoadComponents(int p_iAccountTradeWasteKey) {
            // Loads the docket by key, then, in this order, the fields allowed for its account
            // service, its waste-type rows and its sample results. The order matters because the
            // service key used for the allowed fields comes from the record just loaded.
            Result result = Result.Success;
            IAccountTradeWaste objAccountTradeWaste = base.CompList.GetByID(m_ACCOUNTTRADEWASTE) as IAccountTradeWaste;
            if(objAccountTradeWaste != null) {
                if(result.IsSuccess) {       
                    objAccountTradeWaste.AccountTradeWasteKey = p_iAccountTradeWasteKey;
                    result += objAccountTradeWaste.LoadByKey();
                }
                if(result.IsSuccess) {     
                    result += LoadAccountTWFields(objAccountTradeWaste.AccountService.AccountServiceKey);
                }
                if(result.IsSuccess) {
                    result += LoadAccountWaste(objAccountTradeWaste.AccountTradeWasteKey);
                }
                if(result.IsSuccess) {
                    result += LoadAccountWasteResults(objAccountTradeWaste.AccountTradeWasteKey);
                }
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve Account Trade Waste object in LoadComponents()");
            }
            return result;
        }
        
        /// <summary>
        /// Sets up navigation bar.
        /// </summary>
        /// <returns></returns>  
        private Result SetupNavigationBar(bool p_bIsBilled) {
            Result result = Result.Success;

            // Rebuilds the navigation bar from position iButtonOrder onward. The button there is
            // removed, then next-record and first-record buttons are inserted unless
            // ShowNextPrevButton is false. Last comes an update button that validates the page,
            // inserted only for users with UpdateCustRequests access. iButtonOrder advances after
            // each insert, so the buttons keep this order.
            NavigationBar nbAccountTradeWaste = base.FindControl("nbAccountTradeWaste") as NavigationBar;
            if(nbAccountTradeWaste != null) {
                //Remove update button since we dont need it
                int iButtonOrder = NullDefault.IntDefault;
                nbAccountTradeWaste.Items.RemoveAt(iButtonOrder);

                Button btnNewNavigationButton = new Button();

                bool bDisplayNextPrev = true;
                // The null check comes first because the value is stored only by InitView with
                // setViewPage true; when it is unset, the buttons are shown.
                if(this.GetStateValue("ShowNextPrevButton") != null && !(bool)this.GetStateValue("ShowNextPrevButton")) {
                    bDisplayNextPrev = false;
                }                

                if(bDisplayNextPrev) {
                    //Add next button
                    if(btnNewNavigationButton != null) {
                        btnNewNavigationButton.PredefinedType = Button.PredefinedButtons.NextRecord;
                        nbAccountTradeWaste.Items.AddButtonAt(iButtonOrder, btnNewNavigationButton);
                        iButtonOrder++;
                    }
                    // then new first record button
                    btnNewNavigationButton = new Button();
                    if(btnNewNavigationButton != null) {
                        btnNewNavigationButton.PredefinedType = Button.PredefinedButtons.FirstRecord;
                        nbAccountTradeWaste.Items.AddButtonAt(iButtonOrder, btnNewNavigationButton);
                        iButtonOrder++;
                    }
                }

                //then new update button
                btnNewNavigationButton = new Button();
                if(btnNewNavigationButton != null) {
                    btnNewNavigationButton.PredefinedType = Button.PredefinedButtons.Update;
                    btnNewNavigationButton.ValidatesPageControls = true;
                    if(this.CurrentUser.HasAccess(SecurityActions.UpdateCustRequests)) {
                        nbAccountTradeWaste.Items.AddButtonAt(iButtonOrder, btnNewNavigationButton);
                    }
                }

            }
            else {
                result += new Result(this, ResultCodesApplet.NULLControl, ResultSeverity.Error, ServerApplication.Strings.LoadLocalString("SetupNavigationBarNavBardControlNotFound", this));
            }     
            return result;
        }

        /// <summary>
        /// Disables certain controls from being read only when the Account has been billed.
        /// </summary>
        /// <param name="p_gaGroupArea"></param>
        /// <param name="p_bEnable"></param>
        /// <returns></returns>
        private Result DisablePageControls(GroupArea p_gaGroupArea, bool p_bEnable) {
            // Walks the group area recursively and sets Enabled on edit boxes, drop-downs, check
            // boxes and grids; other control types are left alone. Edit boxes whose ID contains
            // ebAddress, ebName, ebNet or ebServiceDocket, and check boxes containing chkLateFee,
            // are skipped. Because Contains matches substrings, any longer ID holding those pieces
            // is skipped as well.
            Result result = Result.Success;                         

            foreach(System.Web.UI.Control ctlGAControl in p_gaGroupArea.Controls) {
                if(ctlGAControl is GroupArea) {
                    result += DisablePageControls((GroupArea)ctlGAControl, p_bEnable);
                }
                else if(ctlGAControl is EditBox){
                    if(!ctlGAControl.ID.Contains("ebAddress")
                        && !ctlGAControl.ID.Contains("ebName")
                        && !ctlGAControl.ID.Contains("ebNet") 
                        && !ctlGAControl.ID.Contains("ebServiceDocket")) {
                        ((EditBox)ctlGAControl).Enabled = p_bEnable;
                    }
                }
                else if(ctlGAControl is DropDownBox){
                    ((DropDownBox)ctlGAControl).Enabled = p_bEnable;
                }
                else if(ctlGAControl is CheckBox){
                    if(!ctlGAControl.ID.Contains("chkLateFee")) {
                        ((CheckBox)ctlGAControl).Enabled = p_bEnable;
                    }
                }
                else if(ctlGAControl is Grid){
                    ((Grid)ctlGAControl).Enabled = p_bEnable;
                }
            }
            
            return result;
        }

        /// <summary>
        /// Disables certain controls from being edited when the Account has been billed.
        /// </summary>
        /// <param name="p_gaGroupArea"></param>
        /// <param name="p_bEnable"></param>
        /// <returns></returns>
        private Result SetDisableCanEdit(GroupArea p_gaGroupArea, bool p_bEnable) {
            // Makes the same recursive walk as DisablePageControls but sets DisabledCanEdit
            // instead of Enabled. Unlike DisablePageControls, it does not skip ebServiceDocket and
            // does not touch grids.
            Result result = Result.Success;
            
            foreach(System.Web.UI.Control ctlGAControl in p_gaGroupArea.Controls) {
                if(ctlGAControl is GroupArea) {
                    result += SetDisableCanEdit((GroupArea)ctlGAControl, p_bEnable);
                }
                else if(ctlGAControl is EditBox){
                    if(!ctlGAControl.ID.Contains("ebAddress") && !ctlGAControl.ID.Contains("ebName") && !ctlGAControl.ID.Contains("ebNet")) {
                        ((EditBox)ctlGAControl).DisabledCanEdit = p_bEnable;
                    }
                }
                else if(ctlGAControl is DropDownBox){
                    ((DropDownBox)ctlGAControl).DisabledCanEdit = p_bEnable;
                }
                else if(ctlGAControl is CheckBox){
                    if(!ctlGAControl.ID.Contains("chkLateFee"))
                        ((CheckBox)ctlGAControl).DisabledCanEdit = p_bEnable;
                }
            }
            
            return result;
        }        

        private Result DisablePageControls(bool p_bIsEnable) {  
            Result result = Result.Success;
            // When the gaAccountTradeWasteInformation group area is not on the page, nothing
            // changes and the result is still a success.
            GroupArea gaAccountTradeWasteInformation = base.FindControl("gaAccountTradeWasteInformation") as GroupArea;
            if(gaAccountTradeWasteInformation != null) {                
                result += DisablePageControls(gaAccountTradeWasteInformation, p_bIsEnable);            
            }            
            return result;
        }

        private Result SetDisableCanEdit(bool p_bIsEnable) {

            Result result = Result.Success;
            // Finds the same group area as DisablePageControls and likewise succeeds without
            // changes when it is absent.
            GroupArea gaAccountTradeWasteInformation = base.FindControl("gaAccountTradeWasteInformation") as GroupArea;
            if(gaAccountTradeWasteInformation != null) {                
                result += SetDisableCanEdit(gaAccountTradeWasteInformation, p_bIsEnable);            
            }            
            return result;
        }

        /// <summary>
        /// Loads all the Sample Results to the Sample Result Grid.
        /// </summary>
        /// <returns></returns>
        private Result LoadSampleResultGrid() {
            // Shows the sample results without their DELETE rows. When the grid control is on the
            // page, it gets a new table from ToTable holding only the filtered rows. Otherwise the
            // posted grid state is given the filtered view. Without a state table nothing happens.
            Result result = Result.Success;
            
            DataTable dtAccountWasteResults = this.GetStateValue(m_SVACCOUNTWASTERESULTSDataTable) as DataTable;
            if(dtAccountWasteResults != null) {  
                dtAccountWasteResults.DefaultView.RowFilter = "gcSampleRowStatus <> 'DELETE'";
                Grid dgSampleResults = this.FindControl("gdSampleResults") as Grid;
                if(dgSampleResults != null) {
                    result += dgSampleResults.AddData(dtAccountWasteResults.DefaultView.ToTable());
                }
                else {
                    GridState gsSampleResults = this.GetControlValueContaining("gdSampleResults") as GridState;
                    if(gsSampleResults != null) {
                        result += gsSampleResults.AddData(dtAccountWasteResults.DefaultView);
                    }
                }                
            }
            return result;
        }

        /// <summary>
        /// Loads all the AccountTWTypes to the AccountTWTypes Grid.
        /// </summary>
        /// <returns></returns>
        private Result LoadAccountTWTypesGrid() {
            // Fills the allowed-types picker grid from the list that LoadWasteTypeGrid stored;
            // InitialLoad calls this when a modal page is loading.
            Result result = Result.Success;
            
            DataTable dtAccountTWTypes = this.GetStateValue(m_SVACCOUNTTWTYPESDataTable) as DataTable;
            if(dtAccountTWTypes != null) {                
                Grid dgAccountTWTypes = this.FindControl("gdAccountTWWasteTypes") as Grid;
                if(dgAccountTWTypes != null) {
                    result += dgAccountTWTypes.AddData(dtAccountTWTypes);
                }
            }
            return result;
        }

        /// <summary>
        /// Renders the waste types to the Waste Types Grid.
        /// </summary>
        /// <returns></returns>
        private Result RenderWasteTypeGrid() {
            // Runs only when a waste-type table is in state. LoadWasteTypeGrid is called in
            // first-load mode first, so a docket with a single allowed type and no rows gets that
            // row before it is displayed. The table is then shown without DELETE rows, to the grid
            // control or the grid state, in the same way as the sample grid.
            Result result = Result.Success;
            
            DataTable dtWasteTypes;
            object objDataTableState =  this.GetStateValue(m_SVWASTETYPESDataTable);
            if(objDataTableState != null) {
                result += LoadWasteTypeGrid(true, NullDefault.StringDefault);
                if(result.IsSuccess) {                    
                    dtWasteTypes = objDataTableState as DataTable;
                    if(dtWasteTypes != null) {                    
                        dtWasteTypes.DefaultView.RowFilter = "gcRowStatus <> 'DELETE'";
                        Grid dgWasteTypes = this.FindControl("gdWasteTypes") as Grid;
                        if(dgWasteTypes != null) {
                            result += dgWasteTypes.AddData(dtWasteTypes.DefaultView.ToTable());                                    
                        }
                        else {
                            GridState gsWasteType = this.GetControlValueContaining("gdWasteTypes") as GridState;
                            if(gsWasteType != null) {
                                result += gsWasteType.AddData(dtWasteTypes.DefaultView);
                            }
                        }
                    }
                }
            }
            return result;
        }

        private Result LoadAccountWaste(int p_iAccountTradeWasteKey) {
            // Replaces the waste-type state table with a new one holding the stored waste rows for
            // the docket key. Each row is marked NONE so later edits can tell loaded rows from
            // added ones.
            Result result = Result.Success;     
            IAccountWasteCollection objAccountWastes = this.NewComponent(m_ACCOUNTWASTESMoniker, base.CurrentUser) as IAccountWasteCollection;
            if(objAccountWastes != null) {
                result += objAccountWastes.LoadAccountWaste(p_iAccountTradeWasteKey);    
                if(result.IsSuccess) {                                
                    DataTable dtWasteTypes;
                    result += CreateWasteTypeDataTable(out dtWasteTypes);
                    if(result.IsSuccess) {                                
                        foreach(IAccountWaste objAccountWaste in objAccountWastes) {
                            // Values go in the column order set by CreateWasteTypeDataTable; every
                            // Rows.Add on this table follows the same order, so they change
                            // together.
                            dtWasteTypes.Rows.Add(new Object[] {  objAccountWaste.TradeWasteField.TradeWasteFieldKey
                                                            , objAccountWaste.AccountWasteKey
                                                            , objAccountWaste.TradeWasteField.TradeWasteType.Code
                                                            , objAccountWaste.TradeWasteField.TradeWasteType.Description
                                                            , objAccountWaste.TradeWasteField.TradeWasteType.EPACategory                                                            
                                                            , objAccountWaste.EPANumber
                                                            , objAccountWaste.NPNumber
                                                            , objAccountWaste.Net
                                                            , "NONE"});                                                            
                        }
                    }                
                    if(result.IsSuccess) {
                        this.SaveStateValue(m_SVWASTETYPESDataTable, dtWasteTypes);   
                    }
                }
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create Account Waste object in LoadAccountWaste()");
            }
            return result;
        }

        private Result LoadAccountTWFields(int p_iAccountServiceKey) {
            // Reloads the shared allowed-fields collection for the given account service key;
            // LoadWasteTypeGrid and LoadSelectedTradeWasteType read this collection.
            Result result = Result.Success;     
            IAccountTWFieldCollection objAccountTWFields = base.CompList.GetByID(m_ACCOUNTTWFIELDS) as IAccountTWFieldCollection;
            if(objAccountTWFields != null) {
                objAccountTWFields.AccountService = p_iAccountServiceKey;
                result += objAccountTWFields.Load();
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve AccountTWFields object in LoadAccountTWFields()");
            }
            return result;
        }

        /// <summary>
        /// Creates the account TW types data table.
        /// </summary>
        /// <param name="p_dtAccountTWTypes"></param>
        /// <returns></returns>
        private Result CreateAccountTWTypesDataTable(out DataTable p_dtAccountTWTypes) {
            // Builds the three-column table behind the allowed-types picker; onSaveAccountTWTypes
            // reads the cell named gcAccountTWTradeWasteFieldKey from that grid.
            Result result = Result.Success;
            DataTable dtAccountTWTypes = new DataTable();          
            
            dtAccountTWTypes.Columns.Add(new DataColumn("gcAccountTWTradeWasteFieldKey", typeof(int)));
            dtAccountTWTypes.Columns.Add(new DataColumn("gcAccountTWType", typeof(string)));
            dtAccountTWTypes.Columns.Add(new DataColumn("gcAccountTWDescription", typeof(string)));
            

            p_dtAccountTWTypes = dtAccountTWTypes;   
            return result;            
        }
        
        private Result CreateWasteTypeDataTable(out DataTable p_dtWasteTypes) {
            // Defines the nine waste-type columns in the order every Rows.Add call here relies on.
            // gcNet is a string column, so nets are stored as text and converted with CastToDouble
            // wherever totals are computed. If adding a column fails, an error is reported, but
            // the partly built table is still returned.
            Result result = Result.Success;         
            DataTable dtWasteTypes = new DataTable();              
            try{
            
                dtWasteTypes.Columns.Add(new DataColumn("gcTradeWasteFieldkey", typeof(int)));
                dtWasteTypes.Columns.Add(new DataColumn("gcAccountWasteKey", typeof(int)));
                dtWasteTypes.Columns.Add(new DataColumn("gcType", typeof(string)));
                dtWasteTypes.Columns.Add(new DataColumn("gcDescription", typeof(string)));
                dtWasteTypes.Columns.Add(new DataColumn("gcEPACat", typeof(string)));
                dtWasteTypes.Columns.Add(new DataColumn("gcEPACart", typeof(string)));
                dtWasteTypes.Columns.Add(new DataColumn("gcNonPres", typeof(string)));
                dtWasteTypes.Columns.Add(new DataColumn("gcNet", typeof(string)));       
                dtWasteTypes.Columns.Add(new DataColumn("gcRowStatus", typeof(string)));       
            }
            catch(System.Exception) {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create DataTable in CreateWasteTypeDataTable()");
            }
            p_dtWasteTypes = dtWasteTypes;   
            return result;
        }

        private Result CreateSampleResultsDataTable(out DataTable p_dtSampleResults) {
            // The five data columns match the five values each Rows.Add passes for sample results.
            // The extra gcAccountWasteResultID column is read-only, unique and numbered from 100
            // in steps of 1, so every row, loaded or new, has a grid key before it is saved. Each
            // new table restarts the count at 100.
            Result result = Result.Success;         
            DataTable dtSampleResults = new DataTable();              
            try{        
                dtSampleResults.Columns.Add(new DataColumn("gcAccountWasteResultKey", typeof(int)));                
                dtSampleResults.Columns.Add(new DataColumn("gcSampleType", typeof(string)));
                dtSampleResults.Columns.Add(new DataColumn("gcUnits", typeof(string)));
                dtSampleResults.Columns.Add(new DataColumn("gcResult", typeof(string)));
                dtSampleResults.Columns.Add(new DataColumn("gcSampleRowStatus", typeof(string)));  
                
                DataColumn dcNew = new DataColumn("gcAccountWasteResultID");
                dcNew.ReadOnly = true;
                dcNew.AutoIncrement = true;
                dcNew.AutoIncrementSeed = 100;
                dcNew.AutoIncrementStep = 1;
                dcNew.Unique = true;
                dtSampleResults.Columns.Add(dcNew);
          
            }
            catch(System.Exception) {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create DataTable in CreateSampleResultsDataTable()");
            }
            p_dtSampleResults = dtSampleResults;   
            return result;
        }
        
        /// <summary>
        /// Loads the respective fields to the address field.
        /// </summary>
        /// <returns></returns>
        private Result LoadAddressField() {
            Result result = Result.Success;
            string sAddress = NullDefault.StringDefault;
            IAccountTradeWaste objAccountTradeWaste = base.CompList.GetByID(m_ACCOUNTTRADEWASTE) as IAccountTradeWaste;
            if(objAccountTradeWaste != null) {
                if(objAccountTradeWaste.TWVehicleReg.TWVehicleRegKey > 1) {
                    result += objAccountTradeWaste.TWVehicleReg.LoadByKey();
                    if(result.IsSuccess) {
                        sAddress =  (objAccountTradeWaste.TWVehicleReg.Contact.Identity.FullName == NullDefault.StringDefault) ? NullDefault.StringDefault :  objAccountTradeWaste.TWVehicleReg.Contact.Identity.FullName + "\n";
                        sAddress += (objAccountTradeWaste.TWVehicleReg.Contact.AddressLine1 == NullDefault.StringDefault) ? NullDefault.StringDefault :  objAccountTradeWaste.TWVehicleReg.Contact.AddressLine1 + "\n";
                        sAddress += (objAccountTradeWaste.TWVehicleReg.Contact.AddressLine2 == NullDefault.StringDefault) ? NullDefault.StringDefault :  objAccountTradeWaste.TWVehicleReg.Contact.AddressLine2 + "\n";
                        sAddress += (objAccountTradeWaste.TWVehicleReg.Contact.City == NullDefault.StringDefault) ? NullDefault.StringDefault :  objAccountTradeWaste.TWVehicleReg.Contact.City + ",";
                        sAddress += (objAccountTradeWaste.TWVehicleReg.Contact.State == NullDefault.StringDefault) ? NullDefault.StringDefault : objAccountTradeWaste.TWVehicleReg.Contact.State + " ";
                        sAddress += (objAccountTradeWaste.TWVehicleReg.Contact.PostalCode == NullDefault.StringDefault) ? NullDefault.StringDefault : objAccountTradeWaste.TWVehicleReg.Contact.PostalCode;
                    }
                } 
                else {
                    ITWVehicleReg objTWVehicleReg = this.NewComponent("Welririx.Billing.TWVehicleReg", base.CurrentUser) as ITWVehicleReg;
                    if(objTWVehicleReg != null) {
                        objTWVehicleReg.TWVehicleRegKey = objAccountTradeWaste.TrailerReg;
                        result += objTWVehicleReg.LoadByKey();
                        if(result.IsSuccess) {
                            sAddress =  (objTWVehicleReg.Contact.Identity.FullName == NullDefault.StringDefault) ? NullDefault.StringDefault :  objTWVehicleReg.Contact.Identity.FullName + "\n";
                            sAddress += (objTWVehicleReg.Contact.AddressLine1 == NullDefault.StringDefault) ? NullDefault.StringDefault :  objTWVehicleReg.Contact.AddressLine1 + "\n";
                            sAddress += (objTWVehicleReg.Contact.AddressLine2 == NullDefault.StringDefault) ? NullDefault.StringDefault :  objTWVehicleReg.Contact.AddressLine2 + "\n";
                            sAddress += (objTWVehicleReg.Contact.City == NullDefault.StringDefault) ? NullDefault.StringDefault :  objTWVehicleReg.Contact.City + ",";
                            sAddress += (objTWVehicleReg.Contact.State == NullDefault.StringDefault) ? NullDefault.StringDefault : objTWVehicleReg.Contact.State + " ";
                            sAddress += (objTWVehicleReg.Contact.PostalCode == NullDefault.StringDefault) ? NullDefault.StringDefault : objTWVehicleReg.Contact.PostalCode;
                        }
                    }
                    else {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create TWVehicleReg object in LoadAddressField()");
                    }
                }
                if(result.IsSuccess) {
                    // The box is set only when the registration loaded successfully; a failed load
                    // leaves the previous address showing.
                    result += base.SetControlValueContaining("ebAddress", sAddress);
                }
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve Account Trade Waste object in LoadAddressField()");
            }
            
            return result;
        }                    
        
        /// <summary>
        /// Works like LoadAccountWaste, but for sample results. Each stored result becomes a NONE
        /// row, and the auto-numbered column gives the rows IDs 100, 101 and so on in load order.
        /// </summary>
        private Result LoadAccountWasteResults(int p_iAccountTradeWasteKey) {
            Result result = Result.Success;     
            IAccountWasteResultCollection objAccountWasteResults = this.NewComponent(m_ACCOUNTWASTERESULTSMoniker, base.CurrentUser) as IAccountWasteResultCollection;
            if(objAccountWasteResults != null){            
                result += objAccountWasteResults.LoadAccountWasteResults(p_iAccountTradeWasteKey);                
                if(result.IsSuccess) {                       
                    DataTable dtAccountWasteResults;
                    result += CreateSampleResultsDataTable(out dtAccountWasteResults);
                    if(result.IsSuccess) {
                        foreach(IAccountWasteResult objAccountWasteResult in objAccountWasteResults) {      
                            dtAccountWasteResults.Rows.Add(new Object[] {  objAccountWasteResult.AccountWasteResultKey 
                                                            , objAccountWasteResult.SampleType.Code
                                                            , objAccountWasteResult.SampleUnit.Code
                                                            , objAccountWasteResult.ResultValue
                                                            , "NONE"});
                        }
                        this.SaveStateValue(m_SVACCOUNTWASTERESULTSDataTable, dtAccountWasteResults);
                    }
                }
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create Account Waste Result object in LoadAccountWasteResults()");
            }
            return result;
        }

        /// <summary>
        /// Looks up registrations by the text typed in the named box and returns the key of the
        /// first match through the ref parameter. Empty text, no match or a failed lookup leave the
        /// caller's key unchanged.
        /// </summary>
        private Result ValidateTWVehicleReg(ref int p_iCarrierKey, string sControlName) {
            Result result = Result.Success;
            
            string sCarrier = Converter.CastToString(this.GetControlValueContaining(sControlName));
            if(sCarrier != NullDefault.StringDefault) {
                ITWVehicleRegCollection objTWVehicleRegs = this.NewComponent(m_TWVEHICLEREGSMoniker, base.CurrentUser) as ITWVehicleRegCollection;
                if(objTWVehicleRegs != null) {
                    result += objTWVehicleRegs.LoadTWVehicleReg(sCarrier);
                    if(result.IsSuccess && objTWVehicleRegs.Count > 0) {
                        p_iCarrierKey = objTWVehicleRegs[0].TWVehicleRegKey;
                    }
                }
                else {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create TWVehicleReg object in ValidateTWVehicleReg()");
                }
            }
            return result;
        }
               

        /// <summary>
        /// Saves all Account Trade Waste fields to the database.
        /// </summary>
        /// <returns></returns>
        private Result SaveAccountTradeWaste(out bool p_bisValidData) {
            // Entry point for every save. The valid flag starts at NullDefault.BoolDefault and is
            // set only by the save itself, so failed page validation returns a successful result
            // with the flag still at that default.
            Result result = Result.Success;
            p_bisValidData = NullDefault.BoolDefault;
            if(ValidatePageControls()) { 
                result += SaveAccountTradeWasteTypes(out p_bisValidData);                                
            }
            return result;
        }

        /// <summary>
        /// Loads the docket's account by key when given one above 1, and through LoadByID
        /// otherwise. Once the account is loaded, an empty responsible party full name is built
        /// from the first and last names, and PerformToWindow is set.
        /// </summary>
        private Result LoadAccount(int p_nAccountKey) {
            Result result = Result.Success;
            IAccountTradeWaste objAccountTradeWaste = base.CompList.GetByID(m_ACCOUNTTRADEWASTE) as IAccountTradeWaste;
            if (objAccountTradeWaste != null) {
                if (p_nAccountKey > 1) {
                    objAccountTradeWaste.Account.AccountKey = p_nAccountKey;
                    result += objAccountTradeWaste.Account.LoadByKey();
                }
                else {
                    result += objAccountTradeWaste.Account.LoadByID();
                }
                if (result.IsSuccess && objAccountTradeWaste.Account.IsLoaded) {
                    result += LoadResponsibleParty(ref objAccountTradeWaste);
                    if(result.IsSuccess) {
                        this.PerformToWindow = true;
                    }
                }
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve Account Waste object in LoadAccount()");
            }
            return result;
        }

        /// <summary>
        /// Loads the responsible party name to the Account Trade Waste Object.
        /// </summary>
        /// <param name="p_objAccountTradeWaste"></param>
        /// <returns></returns>
        private Result LoadResponsibleParty(ref IAccountTradeWaste p_objAccountTradeWaste){
            // When the responsible party's full name is empty, it becomes the first name, a space
            // and the last name, so "A" and "B" give "A B", and Update is called on the party. The
            // ref parameter is only read; the change is made on the component it refers to.
            Result result = Result.Success;
            if(p_objAccountTradeWaste != null) {
                if(p_objAccountTradeWaste.Account.ResponsibleParty.FullName == NullDefault.StringDefault) {
                    string sFirstName = p_objAccountTradeWaste.Account.ResponsibleParty.FirstName;
                    string sLastName = p_objAccountTradeWaste.Account.ResponsibleParty.LastName;
                    p_objAccountTradeWaste.Account.ResponsibleParty.FullName = sFirstName + " " + sLastName;
                    p_objAccountTradeWaste.Account.ResponsibleParty.Update();
                }
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve Account Trade Waste component in LoadResponsibleParty()");
            }
            return result;
        }

        /// <summary>
        /// Calls all methods that are loaded in the Account Trade waste page,
        /// except the methods that are loaded in the Account Service Page.
        /// </summary>
        /// <returns></returns>
        private Result LoadAccountTradeWaste() {
            // PageToOpen is stored only just before a modal window opens, so its absence means the
            // main docket page is loading. In that case the information control is swapped in, and
            // then the trailer details, both grids and the late-fee and billed settings are
            // applied in that order. With PageToOpen set, only the allowed-types picker grid is
            // filled.
            Result result = Result.Success;
            if(result.IsSuccess && this.GetStateValue(m_SVPAGETOOPEN) == null) {

                if(result.IsSuccess) {                                                                           
                    result += this.SwapView(m_ACCOUNTTRADEWASTEUserControl, base.PagePath + "/AccountTradeWasteInformation.ascx");                
                }
                if(result.IsSuccess){
                    result += LoadTrailerReg();
                }
                if(result.IsSuccess){
                    result += RenderWasteTypeGrid();
                }
                if(result.IsSuccess){
                    result += LoadSampleResultGrid();
                }
                if(result.IsSuccess) {
                    result += ProcessAccountTradeWasteControls();
                }
            }
            else {
                result += LoadAccountTWTypesGrid();
            }
            return result;
        }

        /// <summary>
        /// Processes other events once the Account Trade Waste has been loaded.
        /// </summary>
        /// <returns></returns>
        private Result ProcessAccountTradeWasteControls() {
            // Shows the late fee boxes for late-fee dockets, then applies the billed and
            // navigation settings.
            Result result = Result.Success;

            IAccountTradeWaste objAccountTradeWaste = base.CompList.GetByID(m_ACCOUNTTRADEWASTE) as IAccountTradeWaste;
            if(objAccountTradeWaste != null) {
                
                if(objAccountTradeWaste.IsLateFee) {
                    result += IsLateFeeChecked(true);                    
                }
                if(result.IsSuccess) {
                    result += LoadBilledUnbilled();         
                }           
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to Retrieve Account Waste object in ProcessAccountTradeWasteControls()");
            }
            return result;
        }
        
        /// <summary>
        /// Applies only to a stored docket, one whose key is above 1. Such a docket is put in
        /// UPDATE state and its navigation bar is rebuilt. DisabledCanEdit is cleared when the
        /// docket is billed, and its controls are then disabled.
        /// </summary>
        private Result LoadBilledUnbilled(){
            Result result = Result.Success;
            IAccountTradeWaste objAccountTradeWaste = base.CompList.GetByID(m_ACCOUNTTRADEWASTE) as IAccountTradeWaste;
            if(objAccountTradeWaste != null) {
                //If no records are being loaded, dont allow edits            

                if(objAccountTradeWaste.AccountTradeWasteKey > 1) {                
                    this.SaveStateValue(m_SVACTIONSTATE, "UPDATE");
                    result += SetupNavigationBar(objAccountTradeWaste.IsBilled);                            
                    if(result.IsSuccess && objAccountTradeWaste.IsBilled) {
                        result += SetDisableCanEdit(false);
                    }
                    if(result.IsSuccess) {
                        result += DisablePageControls(false);
                    }
                }
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to Retrieve Account Waste object in LoadAccountTradeWasteGrids()");
            }
            return result;
        }

        /// <summary>
        /// Saves all Account Trade Waste Types to the database.
        /// </summary>
        /// <returns></returns>
        private Result SaveAccountTradeWasteTypes(out bool isValid) {
            // A docket needs at least one row in the waste-type table; otherwise WasteTypeRequired
            // is shown and the save is marked invalid. The DataSet sent to the component gets the
            // waste-type table first and the sample-result table second, and
            // SaveAccountTradeWasteInformation does the rest. A missing state table adds an error
            // while the valid flag stays true.
            Result result = Result.Success;
            DataSet dsAccountTradeWaste = new DataSet();
            isValid = true;
            object objDataTableState = this.GetStateValue(m_SVWASTETYPESDataTable);
            if(objDataTableState != null) {
                DataTable dtAccountTradeWaste = objDataTableState as DataTable;
                if(dtAccountTradeWaste != null) {        
                    // Rows.Count counts every row in the table, including those marked DELETE.
                    if(dtAccountTradeWaste.Rows.Count > 0) {        
                        DataTable dtAccountTradeWasteClone = ConditionallyCopyDataTable(dtAccountTradeWaste);
                        dsAccountTradeWaste.Tables.Add(dtAccountTradeWasteClone);
                        result += SaveAccountTradeWasteResults(dsAccountTradeWaste);
                        if(result.IsSuccess) {
                            result += SaveAccountTradeWasteInformation(dsAccountTradeWaste, out isValid);
                        }
                    }
                    else {
                        result += this.DisplayMessage("WasteTypeRequired", NullDefault.StringDefault, null);
                        isValid = false;
                    }
                }
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve State Value in SaveAccountTradeWaste()");
            }
            return result;
        }

        private static DataTable ConditionallyCopyDataTable(DataTable originalDataTable) {
            // A DataTable can belong to only one DataSet, and adding one that already has a
            // DataSet throws, so such a table is copied. A table with no DataSet, such as a fresh
            // state table, goes into the DataSet as it is. A null table stays null.
            if(originalDataTable == null) {
                return null;
            }
            else if(originalDataTable.DataSet == null) {
                return originalDataTable;
            }
            else {
                return originalDataTable.Copy();
            }
        }

        private Result SaveAccountTradeWasteResults(DataSet p_dsAccountTradeWaste) {
            // Adds the sample-result table to the save DataSet, copied when needed; an empty table
            // is still added.
            Result result = Result.Success;            
           
            object objDataTableState =  this.GetStateValue(m_SVACCOUNTWASTERESULTSDataTable);
            if(objDataTableState != null) {
                DataTable dtAccountTradeWasteResults = objDataTableState as DataTable;
                if(dtAccountTradeWasteResults != null) {                    
                    DataTable dtAccountTradeWasteResultClone = ConditionallyCopyDataTable(dtAccountTradeWasteResults);            
                    p_dsAccountTradeWaste.Tables.Add(dtAccountTradeWasteResultClone);
                }
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve State value in SaveAccountTradeWaste()");
            }

            return result;
        }

        private Result SaveAccountTradeWasteInformation(DataSet p_dsAccountTradeWaste, out bool isValid) {
            // Runs the carrier and docket setup and the responsible-party fill before the late fee
            // check, and calls ManageAccountTradeWaste only when the late fee is valid. The valid
            // flag starts true, so a failed step before the check returns an error with the flag
            // still true.
            Result result = Result.Success;
            IAccountTradeWaste objAccountTradeWaste = base.CompList.GetByID(m_ACCOUNTTRADEWASTE) as IAccountTradeWaste;
            isValid = true;
            if(objAccountTradeWaste != null) {                              
                result += SaveAccountTradeWasteCarrier();
                if(result.IsSuccess) {
                    result += LoadResponsibleParty(ref objAccountTradeWaste);
                }
                if(result.IsSuccess) {
                    isValid = ValidateLateFee();                    
                    if(isValid) {
                        result += objAccountTradeWaste.ManageAccountTradeWaste(p_dsAccountTradeWaste);
                        // Clearing the tables detaches them from the DataSet, so state tables
                        // added without copying have no DataSet again and can be added as they are
                        // on the next save.
                        p_dsAccountTradeWaste.Tables.Clear();
                    }
                }                
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve Account Trade Waste object in SaveAccountTradeWaste()");
            }
            return result; 
        }

        private bool ValidateLateFee() {
            // A docket without the late fee flag is valid. With the flag set, the nominated
            // one-off key must be above 1 and the amount must be set and no more than
            // 99999999999999. Each failure puts a validation message on the matching box. The
            // Result built here serves only to show those messages; callers receive just the
            // boolean.
            Result result = Result.Success;
            IAccountTradeWaste objAccountTradeWaste = base.CompList.GetByID(m_ACCOUNTTRADEWASTE) as IAccountTradeWaste;
            bool bIsValidData = NullDefault.BoolDefault;
            if(objAccountTradeWaste != null) {
                if(objAccountTradeWaste.IsLateFee) {
                    if(objAccountTradeWaste.NominatedOneoff.LineItemSetupKey > 1) {
                        if (objAccountTradeWaste.LateFeeAmount != NullDefault.DoubleDefault && objAccountTradeWaste.LateFeeAmount <= 99999999999999) {
                            bIsValidData = true;
                        }   
                        else {
                            result += DisplayMessage("InvalidAmount", "ebLateFeeAmount", null);
                        }
                    }
                    else {
                        result += DisplayMessage("InvalidCode", "ebNominatedLateFee", null);
                    }
                }
                else {
                    bIsValidData = true;
                }
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve Account Trade Waste object in SaveAccountTradeWaste()");
            }
            return bIsValidData; 
        }

        private Result SaveAccountTradeWasteCarrier() {
            // Only new dockets, those with keys of 1 or less, are changed. The contact is taken
            // from the truck registration when it has a key above 1, and otherwise from the
            // trailer registration loaded by key.
            Result result = Result.Success;
            IAccountTradeWaste objAccountTradeWaste = base.CompList.GetByID(m_ACCOUNTTRADEWASTE) as IAccountTradeWaste;
            
            if(objAccountTradeWaste != null) {   
                //Save is new
                if(objAccountTradeWaste.AccountTradeWasteKey <= 1) {
                    // The docket number joins the facility short code and the next trade waste
                    // key, so "AB" and 57 give "AB57".
                    objAccountTradeWaste.DocketNumber = objAccountTradeWaste.Facility.ShortCode + objAccountTradeWaste.NextAccountTradeWasteKey;
                    if(objAccountTradeWaste.TWVehicleReg.TWVehicleRegKey > 1) {
                        objAccountTradeWaste.Contact.ContactKey = objAccountTradeWaste.TWVehicleReg.Contact.ContactKey;
                    }
                    else if(objAccountTradeWaste.TrailerReg > 1) {
                        ITWVehicleReg objTWVehicleReg = this.NewComponent("Welririx.Billing.TWVehicleReg", base.CurrentUser) as ITWVehicleReg;
                        if(objTWVehicleReg != null) {
                            objTWVehicleReg.TWVehicleRegKey = objAccountTradeWaste.TrailerReg;
                            result += objTWVehicleReg.LoadByKey();
                            if(result.IsSuccess) {
                                objAccountTradeWaste.Contact.ContactKey = objTWVehicleReg.Contact.ContactKey;
                            }
                        }
                        else {
                            result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create TWVehicleReg object in SaveAccountTradeWasteCarrier()");
                        }
                    }
                }
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve Account Trade Waste object in SaveAccountTradeWasteCarrier()");
            }
            return result;
        }


        private Result LoadTrailerReg() {
            // Loads the trailer registration by the docket's TrailerReg key, puts its registration
            // number in the trailer box and rebuilds the address.
            Result result = Result.Success;
            IAccountTradeWaste objAccountTradeWaste = base.CompList.GetByID(m_ACCOUNTTRADEWASTE) as IAccountTradeWaste;
            if(objAccountTradeWaste != null) { 
                ITWVehicleReg objTWVehicleReg = this.NewComponent("Welririx.Billing.TWVehicleReg", base.CurrentUser) as ITWVehicleReg;
                if(objTWVehicleReg != null) {
                    objTWVehicleReg.TWVehicleRegKey = objAccountTradeWaste.TrailerReg;
                    result += objTWVehicleReg.LoadByKey();
                    if(result.IsSuccess) {                    
                        //If a truck is already selected then do not assign the Tare of the Trailer.
                        if(objAccountTradeWaste.Tare == NullDefault.DoubleDefault) {
                            objAccountTradeWaste.Tare = objTWVehicleReg.Tare;
                        }
                        // The registration number goes to the box as a page command, so typed text
                        // is replaced by the number of the registration found.
                        result += base.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebTrailerRegistration"), "TextValue", objTWVehicleReg.RegistrationNumber));
                        if(result.IsSuccess) {
                            result += this.LoadAddressField();
                        }
                    }
                }
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create Account Waste object in LoadTrailerReg()");
            }
            return result;
        }

        private Result LoadSelectedTradeWasteType() {
            // Fills the waste component's field key from its type code by taking the first allowed
            // field with an equal code and loading that field; with no match the key is left as it
            // was. An account service with no allowed fields shows WasteTypesNotAvailable.
            Result result = Result.Success;
            IAccountTWFieldCollection objAccountTWFields = base.CompList.GetByID(m_ACCOUNTTWFIELDS) as IAccountTWFieldCollection;
            if(objAccountTWFields != null) {      
                if(objAccountTWFields.Count > 0) {
                    IAccountWaste objAccountWaste = base.CompList.GetByID(m_ACCOUNTWASTE) as IAccountWaste;
                    if(objAccountWaste != null) {
                        foreach(IAccountTWField objAccountTWField in objAccountTWFields) {
                            if(objAccountTWField.TradeWasteField.TradeWasteType.Code.Equals(objAccountWaste.TradeWasteField.TradeWasteType.Code)) {
                                objAccountWaste.TradeWasteField.TradeWasteFieldKey = objAccountTWField.TradeWasteField.TradeWasteFieldKey;
                                objAccountWaste.TradeWasteField.LoadByKey();
                                break;
                            }
                        }
                    }
                    else {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve Account Waste object in LoadSelectedTradeWasteType()");
                    }             
                }
                else {
                    result += this.DisplayMessage("WasteTypesNotAvailable", NullDefault.StringDefault, null);
                }
            }
            else {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to retrieve Account TWFields object in LoadSelectedTradeWasteType()");
            }
            return result;
        }
        #endregion
    }
}
