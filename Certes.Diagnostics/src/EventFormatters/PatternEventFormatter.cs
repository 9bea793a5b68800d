using System;
using Certes.Diagnostics;
using Certes.Diagnostics.DataFormatters;
using Certes.Diagnostics.Common.Pattern;
using Certes.Diagnostics.Common.Pattern.Patterns;

namespace Certes.Diagnostics.EventFormatters
{
   /// <summary> Formats <see cref="Event"/> objects into formatted
   /// <see cref="String"/> based on a simple pattern format.  
   /// Uses a <see cref="DataFormatter"/> to convert <see cref="Object"/>s to
   /// <see cref="String"/>s as required by the pattern.</summary>
   /// <remarks>Allows users to create simple and custom-based data formatters
   /// using a <a href="../../eventformat.htm">text-based format pattern</a>.</remarks>
   public sealed class PatternEventFormatter: EventFormatter
   {
   
      /// <summary> Used internally by <see cref="PatternEventFormatter"/>.  Don't Use.</summary>
      private PatternEventFormatter() {}

      /// <summary> Creates a <see cref="PatternEventFormatter"/> based on the given 
      /// pattern and a <see cref="FlatDataFormatter"/>.</summary>
      /// <exception cref="ArgumentNullException">If the argument is null</exception>
      public PatternEventFormatter( String _pattern )
      {
         if( _pattern == null )
            throw new ArgumentNullException();
      
         // A new pattern formatter starts with a FlatDataFormatter. The pattern holds the same
         // instance that the DataFormatter property returns.
         dataFormatter = new FlatDataFormatter();
         this.patternSource = _pattern;
         pattern = new FullPattern( _pattern, dataFormatter );
      }

      public override String Format( Event _event )
      {
         return pattern.Format( _event );
      }

      /// <summary>
      /// This is called from the DataFormatter setter while it holds the monitor. Pointing the
      /// existing pattern at the new formatter avoids reparsing the pattern source.
      /// </summary>
      protected override bool UpdateDataFormatter(DataFormatter _dataFormatter)
      {
         if( _dataFormatter == null )
            return false;
            
         lock( monitor )
            pattern.DataFormatter = _dataFormatter;

         return true;
      }      

      /// <summary> The pattern source to use to format <see cref="Event"/> objects with. </summary>
      /// <exception cref="ArgumentNullException">If The value is <see lang="null"/></exception>
      public String Pattern
      {
         get { return patternSource; }
         set 
         {
            if( value == null )
               throw new ArgumentNullException();

            FullPattern newPattern;
            lock( monitor )
            {
               // The pattern is parsed before either field is assigned. If parsing throws, the
               // previous source and pattern stay consistent.
               newPattern = new FullPattern( value, dataFormatter );
               patternSource = value;
               pattern = newPattern;
            }
         }
      }

      public override String GetEventListHeader()
      {
         // Pattern output has no list header or footer.
         return null;
      }

      public override String GetEventListFooter()
      {
         return null;
      }


      private FullPattern pattern;
      private String patternSource;
   }
}
