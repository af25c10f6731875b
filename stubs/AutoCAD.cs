// Stand-in for the AutoCAD host's .NET API: an in-memory drawing with only the members that the
// plug-in and its host call. It is not AutoCAD; nothing is drawn, saved or loaded.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>
    /// Marks a method as a command. The host finds the command by this name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }
        public string GlobalName { get; private set; }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    using Autodesk.AutoCAD.DatabaseServices;

    public class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
    }

    public class DocumentCollection
    {
        // One drawing is open from the start, as the host opens with a new drawing.
        public Document MdiActiveDocument { get; private set; } = new Document();

        /// <summary>
        /// Opens a new, empty drawing and makes it the active one.
        /// </summary>
        public void Add()
        {
            MdiActiveDocument = new Document();
        }
    }

    public class Document
    {
        public Database Database { get; } = new Database();
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead,
        ForWrite
    }

    public enum DxfCode
    {
        Text = 1,
        Int32 = 90
    }

    /// <summary>
    /// Names an object of the drawing. In memory it simply holds the object.
    /// </summary>
    public struct ObjectId
    {
        internal DBObject m_Object;
        internal ObjectId(DBObject obj)
        {
            m_Object = obj;
        }
    }

    public class DBObject
    {
    }

    /// <summary>
    /// Holds dictionaries and records by key.
    /// </summary>
    public class DBDictionary : DBObject
    {
        private readonly Dictionary<string, DBObject> m_Entries = new Dictionary<string, DBObject>();

        public bool Contains(string key)
        {
            return m_Entries.ContainsKey(key);
        }
        // Throws when the key is not there.
        public ObjectId GetAt(string key)
        {
            return new ObjectId(m_Entries[key]);
        }
        // A key already there gets the new entry in place of the old one.
        public void SetAt(string key, DBObject value)
        {
            m_Entries[key] = value;
        }
    }

    public class Xrecord : DBObject
    {
        public ResultBuffer Data { get; set; }
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = typeCode;
            Value = value;
        }
        public int TypeCode { get; private set; }
        public object Value { get; private set; }
    }

    public class ResultBuffer : IEnumerable<TypedValue>
    {
        private readonly List<TypedValue> m_Values = new List<TypedValue>();

        public void Add(TypedValue value)
        {
            m_Values.Add(value);
        }
        public IEnumerator<TypedValue> GetEnumerator()
        {
            return m_Values.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Database
    {
        private readonly DBDictionary m_NamedObjects = new DBDictionary();

        public ObjectId NamedObjectsDictionaryId
        {
            get { return new ObjectId(m_NamedObjects); }
        }
        public TransactionManager TransactionManager { get; } = new TransactionManager();
    }

    public class TransactionManager
    {
        public Transaction StartTransaction()
        {
            return new Transaction();
        }
    }

    /// <summary>
    /// Hands back the drawing's objects. The drawing is in memory and every change is made at
    /// once, so there is nothing to keep, commit or undo.
    /// </summary>
    public class Transaction : IDisposable
    {
        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            return id.m_Object;
        }
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
        }
        public void Commit()
        {
        }
        public void Dispose()
        {
        }
    }
}
