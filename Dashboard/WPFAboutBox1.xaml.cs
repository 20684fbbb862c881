/*
 * About window whose text comes from assembly metadata, with an XML data resource as the fallback.
 * Most properties first read a named property from an assembly attribute through reflection. If
 * that gives an empty string, they query the "aboutProvider" XmlDataProvider with an XPath
 * expression. The XML document is fetched once and cached, and licence and link text come only
 * from that resource. Clicking a hyperlink opens its URI outside the window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Reflection;
using System.Xml;
using System.IO;
using System.Windows.Navigation;
using System.Diagnostics;

namespace Dashboard {
/// <summary>
/// Interaction logic for WPFAboutBox1.xaml
/// </summary>
public partial class WPFAboutBox1 : Window {

	protected WPFAboutBox1()
	{
		// InitializeComponent must run first because it creates the named "version" element that
		// the next line fills.
		this.InitializeComponent();
		this.version.Content = Version;
	}
	
	/// <summary>
	/// Chains to the protected constructor, so the version label is already set when the owner is
	/// assigned.
	/// </summary>
	public WPFAboutBox1( Window parent ) : this() {
		// Assign owner before calling ShowDialog to ensure that AboutBox
		// is centered on its parent.
		this.Owner = parent;
	}


	void hyperlink_RequestNavigate( object sender, RequestNavigateEventArgs e ) {
		// Requests with no URI, or an empty one, are left unhandled.
		if ( ( e.Uri != null ) && !string.IsNullOrEmpty( e.Uri.OriginalString ) ) {
			// Starting a process with the absolute URI lets the shell choose the handler. Marking
			// the event handled stops further navigation inside the window.
			Process.Start( new ProcessStartInfo( e.Uri.AbsoluteUri ) );
			e.Handled = true;
		}
	}

	public string ProductTitle {
		get {
			// Do last-ditch check in case we're being run from an unmanaged process (i.e. COM)
			string result = CalculatePropertyValue<AssemblyTitleAttribute>( propertyNameTitle, xPathTitle );
			if ( string.IsNullOrEmpty( result ) )
				result = System.IO.Path.GetFileNameWithoutExtension( Assembly.GetExecutingAssembly().CodeBase );
			return result;
		}
	}

	public string Version {
		get {
			string result = string.Empty;
			// The assembly version is preferred; the resource's Version node is read only when the
			// assembly reports no version.
			System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			if ( version != null ) {
				result = version.ToString();
			} else {
				result = GetLogicalResourceString( xPathVersion );
			}
			return result;
		}
	}

	public string Description {
		get {
			return CalculatePropertyValue<AssemblyDescriptionAttribute>( propertyNameDescription, xPathDescription );
		}
	}

	public string Product {
		get {
			return CalculatePropertyValue<AssemblyProductAttribute>( propertyNameProduct, xPathProduct );
		}
	}

	public string Copyright {
		get {
			return CalculatePropertyValue<AssemblyCopyrightAttribute>( propertyNameCopyright, xPathCopyright );
		}
	}

	public string Company {
		get {
			return CalculatePropertyValue<AssemblyCompanyAttribute>( propertyNameCompany, xPathCompany );
		}
	}

	public string LicenceText {
		get {
			return GetLogicalResourceString( xPathLicence );
		}
	}

	public string LinkText {
		get {
			return GetLogicalResourceString( xPathLink );
		}
	}

	public string LinkUri {
		get {
			return GetLogicalResourceString( xPathLinkUri );
		}
	}


	private string CalculatePropertyValue<T>( string propertyName, string xpathQuery ) {
		string result = string.Empty;
		object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes( typeof( T ), false );

		if ( attributes.Length > 0 ) {
			T titleAttribute = (T)attributes[0];
			PropertyInfo prop = titleAttribute.GetType().GetProperty( propertyName, BindingFlags.Public | BindingFlags.Instance );
			if ( prop != null ) {
				// A property value that is not a string becomes null through "as". A null result
				// is not equal to string.Empty, so the resource lookup below is skipped for it.
				result = prop.GetValue( attributes[0], null ) as string;
			}
		}

		if ( result == string.Empty ) {
			result = GetLogicalResourceString( xpathQuery );
		}

		return result;
	}


	#region GetLogicalResource_String
	//Try got find our Resource Location and grab the Data Store
	protected virtual XmlDocument ResourceXmlDocument {
		get {
			// The lookup is retried on every call until a provider is found. After that, the
			// cached document is returned.
			if ( this.xmlDoc == null ) {
				XmlDataProvider provider = this.TryFindResource( "aboutProvider" ) as XmlDataProvider;
				if ( provider != null ) {
					xmlDoc = provider.Document;
				}
			}
			return this.xmlDoc;
		}
	}

	//Method to Query Logical Resource for our string
	protected virtual string GetLogicalResourceString( string xpathQuery ) {

		string result = string.Empty;
		XmlDocument xmlDoc = this.ResourceXmlDocument;

		if ( xmlDoc != null ) {
			XmlNode node = xmlDoc.SelectSingleNode( xpathQuery );
			if ( node != null ) {
				// XPath queries ending in an attribute step, such as ApplicationInfo/Link/@Uri,
				// return an attribute node whose Value is the text. Element nodes give their
				// InnerText, including the text of all child nodes. When there is no document or
				// no matching node, the result is an empty string.
				if ( node is XmlAttribute ) {
					result = node.Value;
				} else {
					result = node.InnerText;
				}
			}
		}
		return result;
	}
	#endregion

	XmlDocument xmlDoc;
	const string propertyNameTitle = "Title";
	const string propertyNameDescription = "Description";
	const string propertyNameProduct = "Product";
	const string propertyNameCopyright = "Copyright";
	const string propertyNameCompany = "Company";

	const string xPathRoot = "ApplicationInfo/";
	const string xPathTitle = "ApplicationInfo/Title";
	const string xPathVersion = "ApplicationInfo/Version";
	const string xPathDescription = "ApplicationInfo/Description";
	const string xPathProduct = "ApplicationInfo/Product";
	const string xPathCopyright = "ApplicationInfo/Copyright";
	const string xPathCompany = "ApplicationInfo/Company";
	const string xPathLink = "ApplicationInfo/Link";
	const string xPathLinkUri = "ApplicationInfo/Link/@Uri";
	const string xPathLicence = "ApplicationInfo/Licence";

	private void Image_ImageFailed( object sender, ExceptionRoutedEventArgs e ) {
		// Swallows image-load failures so the window still opens without the image.
		return;//Just return we don't need to do anything with this image
	}

}

}
