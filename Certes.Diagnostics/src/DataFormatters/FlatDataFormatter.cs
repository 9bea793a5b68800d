using System;
using System.Collections;
using System.Text;

namespace Certes.Diagnostics.DataFormatters
{
	/// <summary> A <see cref="DataFormatter"/> that writes data on one line: lists as
	/// "[a, b]", maps as "{key=value, key2=value2}", nested up to <see cref="DataFormatter.MaximumDepth"/>
	/// ("..." beyond it). No data (null) gives an empty string.</summary>
	public sealed class FlatDataFormatter : DataFormatter
	{
		private string prefix = "";

		/// <summary>Text written in front of the data, when there is data.</summary>
		public string Prefix
		{
			get { return prefix; }
			set { prefix = value == null ? "" : value; }
		}

		public override string Format( object o )
		{
			StringBuilder sb = new StringBuilder( 128 );
			Format( o, sb );
			return sb.ToString();
		}

		public override void Format( object o, StringBuilder sb )
		{
			if( o == null )
				return;
			sb.Append( prefix );
			FormatData( o, sb, 1 );
		}

		private void FormatData( object o, StringBuilder sb, int depth )
		{
			if( o is string || !( o is IEnumerable ) )
			{
				sb.Append( FormatValue( o ) );
				return;
			}
			if( depth >= MaximumDepth )
			{
				sb.Append( "..." );
				return;
			}
			bool first = true;
			if( o is IDictionary )
			{
				sb.Append( '{' );
				foreach( DictionaryEntry entry in (IDictionary) o )
				{
					if( !first )
						sb.Append( ", " );
					first = false;
					FormatData( entry.Key, sb, depth + 1 );
					sb.Append( '=' );
					FormatData( entry.Value, sb, depth + 1 );
				}
				sb.Append( '}' );
				return;
			}
			sb.Append( '[' );
			foreach( object item in (IEnumerable) o )
			{
				if( !first )
					sb.Append( ", " );
				first = false;
				FormatData( item, sb, depth + 1 );
			}
			sb.Append( ']' );
		}

		public override DataFormatter Copy()
		{
			FlatDataFormatter formatter = new FlatDataFormatter();
			CopySettings( formatter );
			formatter.prefix = prefix;
			return formatter;
		}
	}
}
