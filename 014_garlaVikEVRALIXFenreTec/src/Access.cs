/*
 * Parses an access string into sorted tokens, each an attribute name followed by a trailing
 * symbol, and answers whether a requested attribute is granted. Only tokens ending in '+' grant
 * access, and matching compares whole token text.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;


namespace garlaVik.EVRALIX.FenreTec
{
   public class Access
   {
      private ArrayList m_tokens; // array of Access tokens
      private string rex = "[a-zA-Z0-9:/]+[+-?]"; // regexp string used for tokenization: [attribute_name][maybe other symbols][access symbol]
      /// <summary>
      /// Sorting makes ToString independent of input order: "write-read+" becomes "read+", "write-"
      /// and prints as "read+write-".
      /// </summary>
      public Access( string s )
      {
         m_tokens = new ArrayList();
         foreach( Match m in Regex.Matches( s, rex ) )
            m_tokens.Add( m.ToString() );
         m_tokens.Sort();
      }
      /// <summary>
      /// Keeps the given list itself, unsorted, so later changes to that list show here.
      /// </summary>
      public Access( ArrayList al )
      {
         m_tokens = al;
      }
      public ArrayList Tokens { get { return m_tokens; } }
      internal string[] TokenStrings
      {
         get
         {    string[] a = new string[ m_tokens.Count ];
              m_tokens.CopyTo( a );
              return a;
         }
      }
      internal string this[ int index ] { get { return (string)m_tokens[ index ]; } }

      public override string ToString()
      {
         if( m_tokens.Count == 0 )
            return "";
         string[] a = new string[ m_tokens.Count ];
         m_tokens.CopyTo( a );
         return string.Join( "", a );
      }

      internal string PlusString()
      {
         string r = "";
         foreach( string s in m_tokens )
            if( s.EndsWith( "+" ) )
               r += s;
         return r;
      }
      internal int Count { get { return m_tokens.Count; } }
      /// <summary>
      /// s must be non-empty. A name without a trailing '+' or '-' is treated as a '+' request, so
      /// Accept("read") succeeds against "read+" but not against "read-".
      /// </summary>
      public bool Accept( string s )
      {
         if( s[ s.Length-1 ] != '-' && s[ s.Length-1 ] != '+' )
            s = s + '+';
         Access reqAccess = new Access( s );
         ArrayList reqTokens = reqAccess.Tokens;
         foreach( string mt in m_tokens )
            foreach( string rt in reqTokens )
               if( mt[ mt.Length-1 ] == '+' && mt == rt )
                  return true;
         return false;
      }
   }
}
