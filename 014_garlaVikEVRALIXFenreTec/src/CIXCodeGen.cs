/*
 * Writes a C# source file with CodeDom from a meta-class store: one public class "CIX"+name
 * deriving from CIXMetaBase per meta class, and one public enum "EIX"+name per enum type, each
 * marked with its GUID for COM. GenerateCode drives the run and gathers all types into one
 * namespace. GenerateBaseClass builds each class's static property-id fields, constructors, Init
 * and typed properties, using GenerateBaseProperty for the properties, and GenerateVisibleGUID
 * supplies the shared attribute set. The generated code calls GetPropertyId and m_imo without
 * declaring them.
 */
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System;
using Microsoft.CSharp;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
   internal class CIXCodeGen
   {
      internal CIXCodeGen()
      {
      }
      internal void GenerateCode( IIXMetaClassStore ics, string fileName, string xmlFileName )
      {
         IIXMetaClass[] ia = ics.GetMetaClasses();
         // With no meta classes nothing is written and no file is created, even if enum types
         // exist.
         if( ia.Length <= 0 )
            return;

         // FileMode.Create truncates any existing file of that name.
         TextWriter tw = new StreamWriter( new FileStream( fileName, FileMode.Create ) );

            CSharpCodeProvider provider = new CSharpCodeProvider();
            ICodeGenerator gen = provider.CreateGenerator( tw );
            CodeNamespace ns = new CodeNamespace( "garlaVik.EVRALIX.FenreTec" );

            // These two comment lines go straight to the writer before the namespace, so they head
            // the file. The second carries the generation time, so the output differs on each run.
            gen.GenerateCodeFromStatement(new CodeCommentStatement("garlaVik/EVRALIX: Metadata baseclasses"), tw, new System.CodeDom.Compiler.CodeGeneratorOptions());
            gen.GenerateCodeFromStatement(new CodeCommentStatement(string.Format("Generated at {0}", System.DateTime.Now.ToString() ) ), tw, new System.CodeDom.Compiler.CodeGeneratorOptions());

            ns.Imports.Add( new CodeNamespaceImport( "System" ) );
            ns.Imports.Add( new CodeNamespaceImport( "System.Collections" ) );
            ns.Imports.Add( new CodeNamespaceImport( "System.Data" ) );
            ns.Imports.Add( new CodeNamespaceImport( "System.Data.OleDb" ) );
            ns.Imports.Add( new CodeNamespaceImport( "System.Runtime.InteropServices" ) );

         foreach( IIXMetaClass imc in ia )
            ns.Types.Add( GenerateBaseClass( imc ) );

         IIXEnumType[] ieta = ics.GetEnumTypes();
         foreach( IIXEnumType iet in ieta )
            ns.Types.Add( GenerateEnumCode( iet ) );

         // The whole namespace, classes first and then enums, is emitted in one call. The writer
         // is closed only after this.
         gen.GenerateCodeFromNamespace( ns, tw, new System.CodeDom.Compiler.CodeGeneratorOptions() );

         tw.Close();
      }

      /// <summary>
      /// Builds the class for one meta class. Example: for a class Box whose fetched definitions
      /// include an integer Size, this yields CIXBox : CIXMetaBase with a static int p_Size and a
      /// constructor taking IIXMetaObjectStore that calls base(ios, "Box") and sets p_Size =
      /// GetPropertyId("Size"). It also adds an empty default constructor, an Init(ios) doing the
      /// same via base.Init, and a property Size reading and writing
      /// m_imo.FindPropertyByDefId(p_Size).Value.
      /// </summary>
      internal CodeTypeDeclaration GenerateBaseClass( IIXMetaClass imc )
      {
         // класс
         CodeTypeDeclaration ctd = new CodeTypeDeclaration( "CIX" + imc.Name );
            ctd.IsClass = true;
            ctd.Attributes = MemberAttributes.Public;
            ctd.BaseTypes.Add( "CIXMetaBase" );

            // атрибуты класса
            ctd.CustomAttributes = GenerateVisibleGUID( imc.GUID );

         // Only the definitions fetched for the integer and enum types get id fields, id
         // assignments and properties below, so all four loops walk the same list.
         IIXPropertyDef[] ipda = imc.GetPropertyDefs( PropType.PropTypeInteger, PropType.PropTypeEnum );

         // различные предопределения
         // поля типа PropertyId
         foreach( IIXPropertyDef ipd in ipda )
         {
            CodeMemberField cfd = new CodeMemberField();
               cfd.Type = new CodeTypeReference( "System.Int32" );
               cfd.Name = "p_" + ipd.Name;
               // Static, so each id is shared by all instances of the generated class and is
               // reassigned whenever any instance runs the store constructor or Init.
               cfd.Attributes = MemberAttributes.Static;
               cfd.InitExpression = new CodePrimitiveExpression( 0 );
            ctd.Members.Add( cfd );
         }

         // конструктор с хранилищем объектов
         CodeConstructor ccs = new CodeConstructor();
            ccs.Attributes = MemberAttributes.Public;
            ccs.Parameters.Add( new CodeParameterDeclarationExpression( "IIXMetaObjectStore", "ios" ) );
            ccs.BaseConstructorArgs.Add( new CodeVariableReferenceExpression( "ios" ) );
            ccs.BaseConstructorArgs.Add( new CodePrimitiveExpression( imc.Name ) );
         foreach( IIXPropertyDef ipd in ipda )
            ccs.Statements.Add(
               new CodeAssignStatement(
                  new CodeVariableReferenceExpression( "p_" + ipd.Name ),
                  new CodeMethodInvokeExpression(
                     new CodeThisReferenceExpression(),
                     "GetPropertyId",
                     new CodePrimitiveExpression( ipd.Name ) ) ) );
         ctd.Members.Add( ccs );

         // конструктор по умолчанию
         ccs = new CodeConstructor();
            // The parameterless constructor sets no ids; the static fields keep their last value,
            // or 0, until Init or the store constructor runs.
            ccs.Attributes = MemberAttributes.Public;
         ctd.Members.Add( ccs );

         // Init ()
         CodeMemberMethod cmm = new CodeMemberMethod();
            cmm.Name = "Init";
            cmm.Attributes = MemberAttributes.Public;
            cmm.Parameters.Add( new CodeParameterDeclarationExpression( "IIXMetaObjectStore", "ios" ) );

            cmm.Statements.Add(
               new CodeMethodInvokeExpression(
                  new CodeBaseReferenceExpression(),
                  "Init",
                  new CodeVariableReferenceExpression( "ios" ),
                  new CodePrimitiveExpression( imc.Name ) ) );
         
         foreach( IIXPropertyDef ipd in ipda )
            cmm.Statements.Add(
               new CodeAssignStatement(
                  new CodeVariableReferenceExpression( "p_" + ipd.Name ),
                  new CodeMethodInvokeExpression(
                     new CodeThisReferenceExpression(),
                     "GetPropertyId",
                     new CodePrimitiveExpression( ipd.Name ) ) ) );
         ctd.Members.Add( cmm );

         // свойства
         foreach( IIXPropertyDef ipd in ipda )
         {
            CodeMemberProperty cmp = this.GenerateBaseProperty( ipd );
            // GenerateBaseProperty returns null for property types it does not map, and such
            // properties are left out of the class.
            if( cmp != null )
               ctd.Members.Add( cmp );
         }
         return ctd;
      }

      private CodeMemberProperty GenerateBaseProperty( IIXPropertyDef ipd )
      {
         CodeMemberProperty cmp = new CodeMemberProperty();
         // атрибуты свойств класса (current nothing to do)
         cmp.HasGet = true;
         cmp.Attributes = MemberAttributes.Public;
         cmp.Name = ipd.Name;

         // Integer, string and enum properties are read-write. Aggregate and associate ones become
         // read-only int arrays. Enum properties use the generated EIX enum of their related enum
         // type.
         switch( ipd.PropertyType )
         {
            case PropType.PropTypeInteger:
               cmp.Type = new CodeTypeReference( "System.Int32" );
               cmp.HasSet = true;
            break;
            case PropType.PropTypeString:
               cmp.Type = new CodeTypeReference( Type.GetType( "System.String" ) );
               cmp.HasSet = true;
            break;
            case PropType.PropTypeAggregate:
               cmp.Type = new CodeTypeReference( "System.Int32", 1 );
               cmp.HasSet = false;
            break;
            case PropType.PropTypeAssociate:
               cmp.Type = new CodeTypeReference( "System.Int32", 1 );
               cmp.HasSet = false;
            break;
            case PropType.PropTypeEnum:
               cmp.Type = new CodeTypeReference( "EIX" + ipd.RelatedEnumType.Name );
               cmp.HasSet = true;
            break;
            default:
               return null;
         }

         // HasGet is set true above, so this branch always runs. Reference properties return
         // m_imo.GetRefIds(p_Name) as is; all others cast FindPropertyByDefId(p_Name).Value to the
         // property type.
         if( cmp.HasGet )
         {
            if( ipd.IsReference() )
               cmp.GetStatements.Add(
                  new CodeMethodReturnStatement(
                     new CodeMethodInvokeExpression(
                        new CodeVariableReferenceExpression( "m_imo" ),
                        "GetRefIds",
                        new CodeVariableReferenceExpression( "p_" + ipd.Name ) ) ) );
            else
               cmp.GetStatements.Add(
                  new CodeMethodReturnStatement(
                     new CodeCastExpression(
                        cmp.Type,
                        new CodeFieldReferenceExpression(
                           new CodeMethodInvokeExpression(
                              new CodeVariableReferenceExpression( "m_imo" ),
                              "FindPropertyByDefId",
                              new CodeVariableReferenceExpression( "p_" + ipd.Name ) ),
                           "Value" ) ) ) );
         }

         // The setter stores the incoming value into the same property's Value field without
         // conversion.
         if( cmp.HasSet )
            cmp.SetStatements.Add(
               new CodeAssignStatement(
                  new CodeFieldReferenceExpression(
                     new CodeMethodInvokeExpression(
                        new CodeVariableReferenceExpression( "m_imo" ),
                        "FindPropertyByDefId",
                        new CodeVariableReferenceExpression( "p_" + ipd.Name ) ),
                     "Value" ),
                  new CodeVariableReferenceExpression( "value" ) ) );

         return cmp;
      }

      /// <summary>
      /// Returns Guid, ComVisible(true) and ClassInterface(AutoDual) in that fixed order;
      /// GenerateEnumCode relies on ClassInterface sitting at index 2.
      /// </summary>
      private CodeAttributeDeclarationCollection GenerateVisibleGUID( Guid guid )
      {
         CodeAttributeDeclaration[] cadc = new CodeAttributeDeclaration[ 3 ];

            cadc[ 0 ] = new CodeAttributeDeclaration( "Guid",
               new CodeAttributeArgument[] { new CodeAttributeArgument( new CodePrimitiveExpression( guid.ToString() ) ) } );

            cadc[ 1 ] = new CodeAttributeDeclaration( "ComVisible",
               new CodeAttributeArgument[] { new CodeAttributeArgument( new CodePrimitiveExpression( true ) ) } );

            cadc[ 2 ] = new CodeAttributeDeclaration( "ClassInterface",
               new CodeAttributeArgument[] { new CodeAttributeArgument( new CodeFieldReferenceExpression( new CodeTypeReferenceExpression( "ClassInterfaceType" ), "AutoDual" ) ) } );

         return new CodeAttributeDeclarationCollection( cadc );
      }

      /// <summary>
      /// Each key:value pair of the enum type becomes a member initialised with its value, in index
      /// order. Key Red with value 1 in enum type Color gives enum EIXColor with member Red = 1.
      /// </summary>
      private CodeTypeDeclaration GenerateEnumCode( IIXEnumType iet )
      {
         CodeTypeDeclaration ctd = new CodeTypeDeclaration( "EIX" + iet.Name );
            ctd.IsEnum = true;
            ctd.Attributes = MemberAttributes.Public;
            ctd.CustomAttributes = GenerateVisibleGUID( iet.GUID );
            // ClassInterface applies to classes only.
            ctd.CustomAttributes.RemoveAt( 2 );

         CodeTypeMember[] ctma = new CodeTypeMember[ iet.Count ];
         for( int i=0; i<iet.Count; i++ )
         {
            string sn = iet.GetKey( i );
            int v = iet.GetValue( i );
            CodeMemberField cfd = new CodeMemberField( "int", sn ); // KEY:VALUE
               cfd.InitExpression = new CodePrimitiveExpression( v );
            ctma[ i ] = cfd;
         }
         ctd.Members.AddRange( ctma );

         return ctd;
      }
   }
}
