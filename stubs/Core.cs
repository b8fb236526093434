// Stand-in for the application framework that is not here (Welririx.Core, Welririx.Core.Business):
// only the members that the trade waste code calls, written from those callers.
namespace Welririx.Core {
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Globalization;
    using System.Linq;
    using System.Resources;

    /// <summary>
    /// How serious one entry of a result is.
    /// </summary>
    public enum ResultSeverity {
        Error
    }

    /// <summary>
    /// The outcome of an operation: a list of entries, successful while none is an error.
    /// </summary>
    public class Result {

        #region Local Variables

        private readonly List<KeyValuePair<ResultSeverity, string>> m_lstEntries = new List<KeyValuePair<ResultSeverity, string>>();

        #endregion

        #region Constructors

        ///<summary>
        ///An empty, successful result.
        ///</summary>
        public Result() {}

        ///<summary>
        ///A result with one entry.
        ///</summary>
        public Result(object p_objSource, long p_lCode, ResultSeverity p_Severity, string p_sMessage) {
            m_lstEntries.Add(new KeyValuePair<ResultSeverity, string>(p_Severity, p_sMessage));
        }

        #endregion

        /// <summary>
        /// A new successful result.
        /// </summary>
        public static Result Success {
            get { return new Result(); }
        }

        /// <summary>
        /// True while no entry is an error.
        /// </summary>
        public bool IsSuccess {
            get { return !m_lstEntries.Any(e => e.Key == ResultSeverity.Error); }
        }

        /// <summary>
        /// The messages of every entry.
        /// </summary>
        public IEnumerable<string> Messages {
            get { return m_lstEntries.Select(e => e.Value); }
        }

        /// <summary>
        /// Joins two results, keeping every entry of both.
        /// </summary>
        public static Result operator +(Result p_objLeft, Result p_objRight) {
            Result result = new Result();
            if(p_objLeft != null) {
                result.m_lstEntries.AddRange(p_objLeft.m_lstEntries);
            }
            if(p_objRight != null) {
                result.m_lstEntries.AddRange(p_objRight.m_lstEntries);
            }
            return result;
        }
    }

    /// <summary>
    /// The values that stand for "nothing" of each type.
    /// </summary>
    public static class NullDefault {
        public const int IntDefault = 0;
        public const double DoubleDefault = 0;
        public const string StringDefault = "";
        public const bool BoolDefault = false;
    }

    /// <summary>
    /// Conversions that turn null, DBNull and unparsable values into the null defaults.
    /// </summary>
    public static class Converter {

        public static int CastToInt(object p_objValue) {
            return Cast(p_objValue, NullDefault.IntDefault, v => Convert.ToInt32(v, CultureInfo.InvariantCulture));
        }

        public static double CastToDouble(object p_objValue) {
            return Cast(p_objValue, NullDefault.DoubleDefault, v => Convert.ToDouble(v, CultureInfo.InvariantCulture));
        }

        public static string CastToString(object p_objValue) {
            return Cast(p_objValue, NullDefault.StringDefault, v => Convert.ToString(v, CultureInfo.InvariantCulture));
        }

        private static T Cast<T>(object p_objValue, T p_Default, Func<object, T> p_fnConvert) {
            if(p_objValue == null || p_objValue is DBNull) {
                return p_Default;
            }
            try {
                return p_fnConvert(p_objValue);
            }
            catch(Exception ex) when(ex is FormatException || ex is InvalidCastException || ex is OverflowException) {
                return p_Default;
            }
        }
    }

    /// <summary>
    /// The actions a user may be granted.
    /// </summary>
    public enum SecurityActions {
        UpdateCustRequests
    }

    /// <summary>
    /// The signed-in user. Sign-in is not rebuilt: this stand-in user holds the actions that the
    /// GrantedActions setting lists.
    /// </summary>
    public class User {
        public bool HasAccess(SecurityActions p_Action) {
            string sGranted = ConfigurationManager.AppSettings["GrantedActions"] ?? NullDefault.StringDefault;
            return sGranted.Split(',').Any(s => s.Trim() == p_Action.ToString());
        }
    }

    /// <summary>
    /// Creates components and reads string resources.
    /// </summary>
    public static class ServerApplication {

        private static readonly StringResources m_objStrings = new StringResources();

        /// <summary>
        /// The string resources of the calling classes.
        /// </summary>
        public static StringResources Strings {
            get { return m_objStrings; }
        }

        /// <summary>
        /// Creates a component or applet by its full type name; null when no loaded assembly has it.
        /// </summary>
        public static object NewComponent(string p_sMoniker, User p_objUser) {
            Type objType = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(p_sMoniker, false)).FirstOrDefault(t => t != null);
            return objType == null ? null : Activator.CreateInstance(objType);
        }
    }

    /// <summary>
    /// Reads a string from the calling class's own resource (a .resx beside the class).
    /// </summary>
    public class StringResources {

        public Result LoadLocalString(ref string p_sText, object p_objCaller, string p_sMessageID) {
            Result result = Result.Success;
            try {
                p_sText = new ResourceManager(p_objCaller.GetType()).GetString(p_sMessageID);
            }
            catch(MissingManifestResourceException) {
                p_sText = null;
            }
            if(p_sText == null) {
                p_sText = NullDefault.StringDefault;
                result += new Result(this, 0, ResultSeverity.Error, "No string " + p_sMessageID + " for " + p_objCaller.GetType().FullName);
            }
            return result;
        }

        public string LoadLocalString(string p_sMessageID, object p_objCaller) {
            string sText = NullDefault.StringDefault;
            LoadLocalString(ref sText, p_objCaller, p_sMessageID);
            return sText;
        }
    }
}

namespace Welririx.Core.Business {

    /// <summary>
    /// A business component.
    /// </summary>
    public interface IComponent {
    }
}
