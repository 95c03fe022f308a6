namespace MiveNia.Exporter.Bridge.Web
{
	using System.Net.Http;
	using System.Net.Http.Json;
	using Microsoft.AspNetCore.Authorization;
	using Microsoft.AspNetCore.Components.Forms;
	using Microsoft.AspNetCore.Components.Web;
	using Microsoft.AspNetCore.Components.Authorization;
	using Microsoft.AspNetCore.Components.Routing;
	using Microsoft.AspNetCore.Components.Web.Virtualization;
	using Microsoft.AspNetCore.Components.WebAssembly.Http;
	using Microsoft.Extensions.Logging;
}
