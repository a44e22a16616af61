using GLib;

namespace WebService
{
	/// <summary>
	/// A request to one route: WebAPI writes it with Serialize and sends it with its GUID and option.
	/// </summary>
	public interface IWebMsg
	{
		string ActionUrl { get; set; }

		string GUID { get; set; }

		CWebService.Option option { get; set; }

		bool Serialize(GUtJsSerializer serial);
	}
}
