// Stand-in for the application framework that is not here: the namespaces that the first commit's
// using lines name and nothing else declares. Compiled into the web project, so that each using
// line finds its namespace.
namespace Welririx.Log { }
namespace Welririx.Data { }
namespace Welririx.Data.Client { }
namespace Welririx.Data.Transport { }
namespace Welririx.Data.Transport.Common { }
namespace Welririx.Data.Transport.Query { }
namespace Welririx.UT.INFO360.Forms { }
namespace Welririx.UT.CIS { }
namespace Welririx.LF.Security { }
namespace Welririx.Drawing { }
namespace Welririx.Applet { }
namespace Welririx.Generic.UI.Web.Controls { }
namespace Welririx.DomainModel.Billing { }
namespace Welririx.DomainModel.Common { }
