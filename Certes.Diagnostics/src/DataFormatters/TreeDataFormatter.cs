using System;
using System.Collections;
using System.Text;

namespace Certes.Diagnostics.DataFormatters
{
	/// <summary> A <see cref="DataFormatter"/> that writes lists and maps as an indented tree, one
	/// item a line: map entries as "key: value", list items as "- value"; a nested list or map goes
	/// on the lines below its key or dash, one level deeper. No data (null) gives an empty string.</summary>
	public sealed class TreeDataFormatter : DataFormatter
	{
		private const string INDENTATION = "   ";
		private static readonly string NEW_LINE = new string( new char[] { '\r', '\n' } );

		public override string Format( object o )
		{
			StringBuilder sb = new StringBuilder( 256 );
			Format( o, sb );
			return sb.ToString();
		}

		public override void Format( object o, StringBuilder sb )
		{
			if( o == null )
				return;
			if( IsTree( o ) )
				FormatTree( o, sb, 0, sb.Length );
			else
				sb.Append( FormatValue( o ) );
		}

		private static bool IsTree( object o )
		{
			return o is IEnumerable && !( o is string );
		}

		private void FormatTree( object o, StringBuilder sb, int depth, int start )
		{
			if( o is IDictionary )
			{
				foreach( DictionaryEntry entry in (IDictionary) o )
					FormatItem( FormatValue( entry.Key ) + ":", entry.Value, sb, depth, start );
			}
			else
			{
				foreach( object item in (IEnumerable) o )
					FormatItem( "-", item, sb, depth, start );
			}
		}

		private void FormatItem( string label, object value, StringBuilder sb, int depth, int start )
		{
			// Every line but the first of this call starts on a new line.
			if( sb.Length > start )
				sb.Append( NEW_LINE );
			for( int i = 0; i < depth; i++ )
				sb.Append( INDENTATION );
			sb.Append( label );
			if( !IsTree( value ) )
				sb.Append( ' ' ).Append( FormatValue( value ) );
			else if( depth + 2 >= MaximumDepth )
				sb.Append( " ..." );
			else
				FormatTree( value, sb, depth + 1, start );
		}

		public override DataFormatter Copy()
		{
			TreeDataFormatter formatter = new TreeDataFormatter();
			CopySettings( formatter );
			return formatter;
		}
	}
}
