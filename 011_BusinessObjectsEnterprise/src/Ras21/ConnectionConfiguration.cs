/*
 * Carries a connection's settings across the server serializer by splitting one untyped dictionary
 * into three typed maps: booleans, integers and strings, each a nested serializable object. The
 * constructor sorts entries by runtime type. serialize writes the three maps under their own keys
 * beneath the class ID, and deserialize checks that ID and replaces the maps with the ones read
 * back. getConfiguration merges them into one new Hashtable again. A round trip therefore keeps
 * only bool, int and string values, and the three map classes repeat the same put, get, keys,
 * serialize and deserialize pattern for their one value type.
 */
using System;
using System.IO;
using System.Collections;
using System.Globalization;
using File = System.IO.File;

namespace BusinessObjects.Enterprise.Ras21 
{
  using BusinessObjects.Enterprise.Ras21.Serialization;
  using BusinessObjects.Enterprise.Tracing.Internal;
  using BusinessObjects.Enterprise.Security.Internal;

  public class ConnectionConfiguration: IServerSerializable 
  {
    /// <summary>
    /// Each key must be a string, or the cast below throws InvalidCastException. A bool value goes
    /// to the boolean map, an int to the integer map and a string to the string map. A null value
    /// matches none of the type tests and, like a long or double, reaches the assertion branch and
    /// is not stored. For example {"a": true, "n": 3, "s": "x"} puts one entry in each map.
    /// </summary>
    public ConnectionConfiguration(IDictionary i_configuration) 
    {
      System.Console.Out.Write("IN ConnectionConfiguration constructor");
      // The three maps are created before the loop, so an empty dictionary still yields three
      // empty maps that serialize normally.
      m_booleanProperties = new BooleanProperties();
      m_integerProperties = new IntegerProperties();
      m_stringProperties = new StringProperties();
      IEnumerator enumKeys = i_configuration.Keys.GetEnumerator();
      while (enumKeys.MoveNext()) 
      {
        String name = (String)enumKeys.Current;
        Object value = i_configuration[name];
        if ((value is Boolean)) 
        {
          m_booleanProperties.put(name, (bool)value);
        } // end of if ()
        else
          if ((value is int)) 
          {
            m_integerProperties.put(name, (int)value);
          } // end of if ()
          else 
            if ((value is String)) 
            {
              m_stringProperties.put(name, (String)value);
            } // end of if ()
            else 
            {
              // The message carries the property name so the traced assertion shows which entry
              // was not stored in any map.
              String sNLSErrorMessage = "Property " + name + " has an unknown type.";
              TRACER.Assert(false, sNLSErrorMessage);
            } // end of if-else
      } // end of while

      System.Console.Out.Write("OUT ConnectionConfiguration constructor");
    }

    /// <summary>
    /// Builds a fresh Hashtable on each call, copying booleans first, then integers, then strings,
    /// so changes to the result do not reach the stored maps. Hashtable.Add throws
    /// ArgumentException if one name is present in two of the maps; the constructor cannot produce
    /// that, since it takes every name from one dictionary, but maps read by deserialize can.
    /// </summary>
    public IDictionary getConfiguration() 
    {
      IDictionary configuration = new Hashtable();
      IEnumerator enumKeys = m_booleanProperties.getKeys().GetEnumerator();
      while (enumKeys.MoveNext()) 
      {
        string name = (string)enumKeys.Current;
        bool value = m_booleanProperties.get(name);
        configuration.Add(name, value);
      } // end of while

      enumKeys = m_integerProperties.getKeys().GetEnumerator();
      while (enumKeys.MoveNext()) 
      {
        string name = (string)enumKeys.Current;
        int value = m_integerProperties.get(name);
        configuration.Add(name, value);
      } // end of while

      enumKeys = m_stringProperties.getKeys().GetEnumerator();
      while (enumKeys.MoveNext()) 
      {
        string name = (string)enumKeys.Current;
        string value = m_stringProperties.get(name);
        configuration.Add(name, value);
      } // end of while
      return configuration;
    }

    public void serialize(IServerSerializer i_serializer) 
    {
      System.Console.Out.Write("IN ConnectionConfiguration::serialize");
      i_serializer.ObjectName = ConnectionConfiguration.CONNCONF_CLASS_ID;
      i_serializer.setObject(CONNCONF_BOOLEAN_PROPERTIES, m_booleanProperties);
      i_serializer.setObject(CONNCONF_INTEGER_PROPERTIES, m_integerProperties);
      i_serializer.setObject(CONNCONF_STRING_PROPERTIES, m_stringProperties);
      System.Console.Out.Write("OUT ConnectionConfiguration::serialize");
    }

    /// <summary>
    /// Checks the class ID before touching any field, so a mismatch throws SerializationException
    /// with RCI RASLIB5028 and leaves the current maps in place. Each map is then requested with a
    /// new empty instance passed in, and the returned object replaces whatever the constructor had
    /// stored.
    /// </summary>
    public void deserialize(IServerDeserializer i_deserializer, CultureInfo i_locale) 
    {
      System.Console.Out.Write("IN ConnectionConfiguration::deserialize");
      string cname = i_deserializer.ObjectName;
      if (!cname.Equals(ConnectionConfiguration.CONNCONF_CLASS_ID)) 
      {
        const string sRCI = "RASLIB5028";
        string sNLSErrorMessage = "Wrong class ID: " + cname + " (RCI=" + sRCI + ")";
        TRACER.Error(sNLSErrorMessage);
        throw new SerializationException(0, RAS21ResourceBundle.getString(RAS21ResourceBundle.ERR_URL_INVL_ARG, i_locale, cname), sRCI, sNLSErrorMessage);
      } // end of if ()
      m_booleanProperties = (BooleanProperties)i_deserializer.getObject(ConnectionConfiguration.CONNCONF_BOOLEAN_PROPERTIES, new BooleanProperties(), i_locale);
      m_integerProperties = (IntegerProperties)i_deserializer.getObject(ConnectionConfiguration.CONNCONF_INTEGER_PROPERTIES, new IntegerProperties(), i_locale);
      m_stringProperties = (StringProperties)i_deserializer.getObject(ConnectionConfiguration.CONNCONF_STRING_PROPERTIES, new StringProperties(), i_locale);
      System.Console.Out.Write("OUT ConnectionConfiguration::deserialize");
    }
    /// <summary>
    /// Name-to-bool map used only inside ConnectionConfiguration; put goes through Hashtable.Add,
    /// so putting the same name twice throws ArgumentException.
    /// </summary>
    private class BooleanProperties : IServerSerializable 
    {
      public BooleanProperties() 
      {
        m_properties = new Hashtable();
      }

      public void put(string i_name, bool i_value) 
      {
        m_properties.Add(i_name, i_value);
      }

      /// <summary>
      /// An unknown name gives null from the Hashtable, and unboxing that null to bool throws
      /// NullReferenceException.
      /// </summary>
      public bool get(string i_name) 
      {
        return (bool) m_properties[i_name];
      }

      /// <summary>
      /// Returns the Hashtable's live key collection, not a copy.
      /// </summary>
      public ICollection getKeys() 
      {
        return m_properties.Keys;
      }

      /// <summary>
      /// Writes every entry as a boolean under its own name after the class ID, so the entry names
      /// become the field names that the deserializer later lists through getNames.
      /// </summary>
      public void serialize(IServerSerializer i_serializer) 
      {
        i_serializer.ObjectName = BooleanProperties.CONNCONF_BOOLEAN_PROPERTIES_CLASS_ID;
        String[] sNames = new String[m_properties.Count];
        IEnumerator enumKeys = m_properties.Keys.GetEnumerator();
        while (enumKeys.MoveNext()) 
        {
          String name = (String)enumKeys.Current;
          bool value = (bool) m_properties[name];
          i_serializer.setBoolean(name, value);
        } // end of while

      }

      /// <summary>
      /// Rejects a wrong class ID with RCI RASLIB5029, then reads every listed name as a boolean.
      /// It adds to whatever the map already holds, so a name that is already present throws
      /// ArgumentException.
      /// </summary>
      public void deserialize(IServerDeserializer i_deserializer, CultureInfo i_locale) 
      {
        String cname = i_deserializer.ObjectName;
        if (!cname.Equals(BooleanProperties.CONNCONF_BOOLEAN_PROPERTIES_CLASS_ID)) 
        {
          const string sRCI = "RASLIB5029";
          string sNLSErrorMessage = "Wrong class ID: " + cname + " (RCI=" + sRCI + ")";
          TRACER.Error(sNLSErrorMessage);
          throw new SerializationException(0, RAS21ResourceBundle.getString(RAS21ResourceBundle.ERR_URL_INVL_ARG, i_locale, cname), sRCI, sNLSErrorMessage);
        } // end of if ()
        
        IEnumerator names = i_deserializer.getNames().GetEnumerator();
        while (names.MoveNext()) 
        {
          String name = (String)names.Current;
          bool value = i_deserializer.getBoolean(name, i_locale);
          m_properties.Add(name, value);
        } // end of while

      }

      private const string CONNCONF_BOOLEAN_PROPERTIES_CLASS_ID = "RCONFB";
      private IDictionary m_properties;
    }
    /// <summary>
    /// Same pattern as BooleanProperties for int values, with class ID RCONFI and RCI RASLIB5030 on
    /// a mismatch.
    /// </summary>
    private class IntegerProperties : IServerSerializable 
    {
      public IntegerProperties() 
      {
        m_properties = new Hashtable();
      }

      public void put(string i_name, int i_value) 
      {
        m_properties.Add(i_name, i_value);
      }

      public int get(string i_name) 
      {
        // An unknown name makes the int unboxing throw NullReferenceException.
        return (int)m_properties[i_name];
      }

      public ICollection getKeys() 
      {
        return m_properties.Keys;
      }

      public void serialize(IServerSerializer i_serializer) 
      {
        i_serializer.ObjectName = IntegerProperties.CONNCONF_INTEGER_PROPERTIES_CLASS_ID;
        String[] sNames = new String[m_properties.Count];
        IEnumerator enumKeys = m_properties.Keys.GetEnumerator();
        while (enumKeys.MoveNext()) 
        {
          String name = (String)enumKeys.Current;
          int value = (int)m_properties[name];
          i_serializer.setInteger(name, value);
        } // end of while

      }

      public void deserialize(IServerDeserializer i_deserializer, CultureInfo i_locale) 
      {
        String cname = i_deserializer.ObjectName;
        if (!cname.Equals(IntegerProperties.CONNCONF_INTEGER_PROPERTIES_CLASS_ID)) 
        {
          const string sRCI = "RASLIB5030";
          string sNLSErrorMessage = "Wrong class ID: " + cname + " (RCI=" + sRCI + ")";
          TRACER.Error(sNLSErrorMessage);
          throw new SerializationException(0, RAS21ResourceBundle.getString(RAS21ResourceBundle.ERR_URL_INVL_ARG, i_locale, cname), sRCI, sNLSErrorMessage);
        } // end of if ()
 		
        IEnumerator names = i_deserializer.getNames().GetEnumerator();
        while (names.MoveNext()) 
        {
          String name = (String)names.Current;
          int value = i_deserializer.getInteger(name, i_locale);
          m_properties.Add(name, value);
        } // end of while

      }

      private const string CONNCONF_INTEGER_PROPERTIES_CLASS_ID = "RCONFI";
      private IDictionary m_properties;
    }
    /// <summary>
    /// Same pattern for string values, with class ID RCONFS and RCI RASLIB5031.
    /// </summary>
    private class StringProperties : IServerSerializable 
    {
      public StringProperties() 
      {
        m_properties = new Hashtable();
      }

      public void put(string i_name, string i_value) 
      {
        m_properties.Add(i_name, i_value);
      }

      public string get(string i_name) 
      {
        // Unlike the other two maps, an unknown name returns null here instead of throwing,
        // because null casts to string.
        return (string)m_properties[i_name];
      }

      public ICollection getKeys() 
      {
        return m_properties.Keys;
      }

      public void serialize(IServerSerializer i_serializer) 
      {
        i_serializer.ObjectName = StringProperties.CONNCONF_STRING_PROPERTIES_CLASS_ID;
        String[] sNames = new String[m_properties.Count];
        IEnumerator enumKeys = m_properties.Keys.GetEnumerator();
        while (enumKeys.MoveNext()) 
        {
          String name = (String)enumKeys.Current;
          string value = (string)m_properties[name];
          i_serializer.setString(name, value);
        } // end of while

      }

      public void deserialize(IServerDeserializer i_deserializer, CultureInfo i_locale) 
      {
        String cname = i_deserializer.ObjectName;
        if (!cname.Equals(StringProperties.CONNCONF_STRING_PROPERTIES_CLASS_ID)) 
        {
          const string sRCI = "RASLIB5031";
          string sNLSErrorMessage = "Wrong class ID: " + cname + " (RCI=" + sRCI + ")";
          TRACER.Error(sNLSErrorMessage);
          throw new SerializationException(0, RAS21ResourceBundle.getString(RAS21ResourceBundle.ERR_URL_INVL_ARG, i_locale, cname), sRCI, sNLSErrorMessage);
        } // end of if ()
 		
        IEnumerator names = i_deserializer.getNames().GetEnumerator();
        while (names.MoveNext()) 
        {
          String name = (String)names.Current;
          String value = i_deserializer.getString(name, i_locale);
          m_properties.Add(name, value);
        } // end of while
      }

      private const string CONNCONF_STRING_PROPERTIES_CLASS_ID = "RCONFS";
      private IDictionary m_properties;
    }
    /// <summary>
    /// One tracer shared by all instances, used for the unknown-type assertion and the
    /// wrong-class-ID errors.
    /// </summary>
    private static readonly ITracer TRACER = EnterpriseTraceManager.getLogger(typeof(ConnectionConfiguration));

    /// <summary>
    /// serialize writes this class ID and these nested-map keys, and deserialize checks or reads
    /// them, so changing any of them makes data written with the old value unreadable.
    /// </summary>
    private const string CONNCONF_CLASS_ID = "RCONF";
    private const string CONNCONF_BOOLEAN_PROPERTIES = "B";
    private const string CONNCONF_INTEGER_PROPERTIES = "I";
    private const string CONNCONF_STRING_PROPERTIES = "S";
    private BooleanProperties m_booleanProperties;
    private IntegerProperties m_integerProperties;
    private StringProperties m_stringProperties;
  }
}
