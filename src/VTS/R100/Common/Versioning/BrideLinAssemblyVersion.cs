/*
 * Describes one assembly's name, numeric version and informational version label, read once at
 * construction. The static helpers build these for the calling assembly or for each assembly it
 * references, leaving out framework assemblies by name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
namespace Galsabex.Payments.VTS.R100.Common.Versioning
{
	public class BrideLinAssemblyVersion : IAssemblyVersion
	{
		private Assembly assembly_;
		private string informationalVersion_;

		public BrideLinAssemblyVersion ( Assembly assembly ) 
		{
			assembly_ = assembly;
			LoadMetadata();
		}

		public static IAssemblyVersion GetExecutingVersion ()
		{
			// GetCallingAssembly names the assembly whose code called this method, not this one.
			return new BrideLinAssemblyVersion ( Assembly.GetCallingAssembly() );
		}

		public static IAssemblyVersion[] GetReferencedVersions ()
		{
			Assembly calling = Assembly.GetCallingAssembly();
			AssemblyName [] names = calling.GetReferencedAssemblies();
			List<AssemblyName> referenced = new List<AssemblyName>();
			foreach ( AssemblyName name in names )
			{
				if ( !IsAssemblyExcluded ( name ) )
				{
					referenced.Add ( name );
				}
			}
			List<IAssemblyVersion> versions = new List<IAssemblyVersion> ();
			foreach ( AssemblyName name in referenced )
			{
				try
				{
					// A reference that fails to load is silently left out, so fewer versions than
					// references can come back.
					Assembly assembly = Assembly.Load ( name );
					versions.Add ( new BrideLinAssemblyVersion (assembly ) );

				}
				catch
				{
				}
			}
			return versions.ToArray ();
		}
		public override string ToString ()
		{
			return this.FullVersion;
		}

		#region Private Methods
			private static bool IsAssemblyExcluded ( AssemblyName name )
			{
				// A lower-cased prefix match, so a name such as "SystemTools" is excluded too.
				string lNameLower = name.Name.ToLower ();

				bool excluded = false;
				if ( lNameLower.StartsWith ( "system" ) || 
					lNameLower.StartsWith ( "mscorlib" ) || 
					lNameLower.StartsWith ( "microsoft" ) )
				{
					excluded = true;
				}
				return excluded;
			}

			private void LoadMetadata ()
			{
				// Without an informational version attribute, the label stays empty and
				// FullVersion shows the number alone.
				informationalVersion_ = string.Empty;
				object [] attributes = assembly_.GetCustomAttributes ( false );
				foreach ( object attribute in attributes )
				{
					if ( attribute is AssemblyInformationalVersionAttribute )
					{
						AssemblyInformationalVersionAttribute lAttribute = (AssemblyInformationalVersionAttribute) attribute;
						informationalVersion_ = lAttribute.InformationalVersion;
					}
				}
			}
		#endregion

		#region Properties
		public string Name
		{
			get
			{
				return assembly_.GetName ().Name;
			}
		}

		public string FullVersion
		{
			get
			{
				string result = assembly_.GetName().Version.ToString();
				if ( !string.IsNullOrEmpty ( informationalVersion_ ) )
				{
					result += string.Format ( " ({0})", informationalVersion_ );
				}
				return result;
			}
		}
		public string Label
		{
			get
			{
				return informationalVersion_;
			}
		}

		public Version Version
		{
			get
			{
				return assembly_.GetName ().Version;
			}
		}
		#endregion
	}
}
