using System;
using garlaVik.EVRALIX.FenreTec;

namespace Host
{
    // The reporting add-in's part for 014/015: Host meta <repository xml> <class> <new object name> <export xml> <code file>.
    // Opens the repository in XML mode, lists its classes and objects, adds a child object under the
    // first root's first aggregate of that class, exports the store and writes C# for the classes.
    static class MetaHost
    {
        public static int Run(string[] args)
        {
            var conn = new CIXMetaConnection();
            conn.OpenXML(args[1], "");
            foreach (IIXMetaClass imc in conn.MetaClassStore.GetMetaClasses())
                Console.WriteLine("class {0} {1}: {2} properties", imc.ID, imc.Name, imc.PropertyCount);
            foreach (IIXMetaObject imo in conn.MetaObjectStore.GetObjects())
                Console.WriteLine("object {0} {1} ({2})", imo.ID, imo.Path, imo.MetaClass.Name);

            IIXMetaObject root = conn.MetaObjectStore.GetRootObjects()[0];
            IIXPropertyDef aggregate = root.MetaClass.GetAggregatePropertyDef(conn.MetaClassStore[args[2]]);
            int id = conn.MetaObjectStore.AddChildObject(root, aggregate.ID, args[3]);
            Console.WriteLine("added {0} as object {1}", conn.MetaObjectStore[id].Path, id);

            conn.MetaObjectStore.Export(args[4], "garlaVik+", true, true, true, false);
            Console.WriteLine("exported to " + args[4]);
            conn.MetaClassStore.GenerateCode(args[5], "");
            Console.WriteLine("code written to " + args[5]);
            return 0;
        }
    }
}
