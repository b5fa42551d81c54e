/*
 * Builds a text dump of a type's public fields and of the non-primitive field types reachable from
 * it, then logs it at a configurable severity. DumpMetaData first instantiates the type. It then
 * walks types from a stack, appending each class name, its interfaces and its fields, and pushing
 * unseen field types to visit later. Types, interfaces and fields with java-style name prefixes
 * are skipped. trace picks the logger method from the current severity, which setSeverity may
 * change between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using IBM.Ws.Caching.Logging;



namespace IBM.Ws.Caching.Xio.src.Xdf
{
    internal class Diagnostics
    {
        public enum TraceSeverity
        {
                DEBUG, WARNING, ERROR
        }
        private ClientLogger logger;
        private TraceSeverity severity;

        public Diagnostics(ClientLogger logger, TraceSeverity severity)
        {
            this.logger = logger;
            this.severity = severity;
        }

        public void setSeverity(TraceSeverity newSev)
        {
            severity = newSev;
        }

        public void trace(string message)
        {

            

            // ERROR maps to Error, WARNING to Info and DEBUG to Debug; the severity is read on
            // each call, so a change made through setSeverity affects later dumps.
            if(severity == TraceSeverity.ERROR){
                logger.Error(message);
            }
            else if(severity == TraceSeverity.WARNING){
                logger.Info(message);
            }
            else if(severity == TraceSeverity.DEBUG){
                logger.Debug(message);
            }


        }
        //This method will go into object and will retrieve metadata by going into inner object 
        //as well 

        public void DumpMetaData(System.Type objectToBeSerializedClassType)
        {

            StringBuilder message = new StringBuilder();

            try
            {

                // If the type has no public parameterless constructor, Activator throws
                // MissingMethodException, which is caught before anything is appended, so an empty
                // message is traced.
                object objInstance = createInstanceOfObject(objectToBeSerializedClassType);

                //Insert fields types in HashSet to avoid 
                //repeated processing
                HashSet<System.Type> seenFieldTypesSet = new HashSet<System.Type>();

                //MetaDatastack will be useful to recursively 
                //  extract metadata info when there is inner 
                // complex object inside an object
                LinkedList<System.Type> metaDataStack = new LinkedList<System.Type>();

                //Start with top object
                if (!startsWithJava(objectToBeSerializedClassType))
                    metaDataStack.AddFirst(objectToBeSerializedClassType);

                // Types are taken from and pushed to the front of the list, so it acts as a stack
                // and nested field types are dumped depth first.
                while (!(metaDataStack == null) && (metaDataStack.Count > 0))
                {
                    System.Type objToProcess = metaDataStack.First<System.Type>();
                    metaDataStack.RemoveFirst();

                    System.Type[] interfaces = objToProcess.GetInterfaces();

                    if (startsWithJava(objToProcess))
                        objToProcess = null;

                    if (!(objToProcess == null))
                    {
                        message.Append("\n Class: " + objToProcess.Name);
                    }

                    for (int i = 0; i < interfaces.Length; i++)
                    {
                        // Interfaces with java-style names are blanked out, but the separating
                        // comma is still appended for every interface when there is more than one.
                        if (interfaces[i].Name.StartsWith("Ljava") || interfaces[i].Name.StartsWith("java"))
                            interfaces[i] = null;
                        if (!(interfaces[i] == null))
                        {
                            message.Append(" implements " + interfaces[i].Name);
                        }
                        if (interfaces.Length > 1)
                        {
                            message.Append(" ,");
                        }

                    }

                    message.Append(": (");

                    FieldInfo[] fields = objToProcess.GetFields();

                    for (int fieldCounter = 0; fieldCounter < fields.Length; fieldCounter++)
                    {
                        FieldInfo field = fields[fieldCounter];


                        if (fieldsStartWithJava(field))
                            field = null;

                        if (!(field == null))
                        {
                            // Displays the field information
                            message.Append("    \n");
                            message.Append("\t" + field.FieldType.Name + " " + field.Name + "");

                            // A field type is queued only if it is non-primitive, not yet seen and
                            // not java-prefixed; it is marked seen either way, so a type used by
                            // several fields is queued at most once. Example: a class with two
                            // string fields queues String once.
                            if (!field.FieldType.IsPrimitive && !(seenFieldTypesSet.Contains(field.FieldType))
                                && !startsWithJava(field.FieldType))
                            {
                                metaDataStack.AddFirst(field.FieldType);
                            }

                            seenFieldTypesSet.Add(field.FieldType);

                        }

                        // A comma follows every field position except the last, including
                        // positions of skipped fields.
                        if (fieldCounter < fields.Length - 1)
                        {
                            message.Append(",");
                        }
                    }

                    message.Append(")\n");
                }
                
            }
            catch (MissingMethodException )
            {
            }
            catch (Exception  e )
            {
                // Any other failure during the walk is appended to whatever was gathered so far,
                // and the partial message is still traced.
                message.Append("Exception in DumpMetadata : " + e.Message);
            }

            trace(message.ToString());

        }

        public object createInstanceOfObject(System.Type clazz)        
        {
            object objectInstance =  Activator.CreateInstance(clazz);

            return objectInstance;

        }

        public Boolean startsWithJava(System.Type clazz)
        {

            // Matches on the simple type name only; for example, a type named javaHelper counts as
            // a java type and is not dumped.
            if (clazz.Name.StartsWith("java") || clazz.Name.StartsWith("Ljava") || clazz.Name.StartsWith("[Ljava") || clazz.Name.StartsWith("[B"))
            {
                return true;
            }

            return false;
        }

        public Boolean fieldsStartWithJava(FieldInfo field)
        {
            if (field.FieldType.Name.StartsWith("class java") || field.FieldType.Name.StartsWith("class [Ljava"))
            {
                return true;
            }

            return false;
        }
    }
}
