/*
 * Parses the promo server's XML with LINQ to XML into a CPromoManager.Response. It needs a root
 * xml element holding a list, reads the name, bundleid, url, urlMoreGames and image of each app
 * into an AppInfo, and stores the settings text as settingsJson. An empty input, a missing
 * element, an app without bundle id or any exception returns null rather than a partial response.
 */
using System;
using System.Xml.Linq;

using SolvoTix;

namespace RenteNix
{
public class LinqPromoResponseParser : CPromoManager.Response.Parser
{
	public LinqPromoResponseParser()
	{

	}

	/* Uses LINQ-to-XML for parsing
* 
* Example of valid document to PROMO-SERVER:
* 

	<xml>
		<settings>
		</settings>
	  <list>
	  	
	    <app>
		  <name>App name</name>
		  <bundleid>bundle id</bundleid>
		  <url>store url</url>
		  <urlMoreGames>more games url</urlMoreGames>
		  <image>image url</image>
	    </app>

	  </list>
	</xml>

*/
	public CPromoManager.Response ParseResponse(string response)
	{
		// XDocument.Parse throws on malformed XML; the catch turns that into null.
		try
		{
			if(string.IsNullOrEmpty(response))
				return null;

			CPromoManager.Response presponse = new CPromoManager.Response();

			// try parse it
			var doc = XDocument.Parse(response);

			// simple validation
			var xml = doc.Element("xml");
			if(xml == null) 
				return null;

			var list = xml.Element("list");
			if(list == null) 
				return null;

			// validation: ok
			var apps = list.Elements("app");
			if(apps == null) 
				return null;
			
			foreach (XElement xapp in apps)
			{
				string name = this.XElementChildStringValue(xapp, "name", string.Empty);
                string bundle = this.XElementChildStringValue(xapp, "bundleid", string.Empty);
                string urlLink = this.XElementChildStringValue(xapp, "url", string.Empty);
				string urlMoreGames = this.XElementChildStringValue(xapp, "urlMoreGames", string.Empty);
                string image = this.XElementChildStringValue(xapp, "image", string.Empty);

				// One app with an empty bundle id rejects the whole response.
				if(string.IsNullOrEmpty(bundle))
					return null;
				
				presponse.appInfos.Add(new CPromoManager.Response.AppInfo(name, bundle, urlLink, urlMoreGames, image));
			}

            // XElement.Value joins all text under settings, so JSON written as its text passes
            // through; a missing or empty element gives an empty string.
            presponse.settingsJson = this.XElementChildStringValue(xml, "settings", string.Empty);
            return presponse;
		}
		catch(Exception)
		{
			return null;
		}
	}
    
    // helpers ...
    private string XElementChildStringValue(XElement xel, string childName, string def)
    {
        // Missing or empty children give def; otherwise the text is trimmed, so "  x " becomes "x"
        // and whitespace-only text becomes an empty string.
        XElement xsetting = xel.Element(childName);
        if (xsetting == null) return def;

        if (string.IsNullOrEmpty(xsetting.Value)) return def;

        return xsetting.Value.Trim();
    }
}
}
