// Stand-in for the Siaqodb object store (the licensed library is not here): its licence stays in force
// and no key is made, so every key is refused and opening a store throws; the members an open store
// would answer work on what it holds, which is nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Sqo.Transactions;

namespace Sqo
{
    public static class SiaqodbConfigurator
    {
        internal static bool keyRefused;

        /// <summary>No key is valid here: the key is refused and the store stays locked.</summary>
        public static void SetLicense(string licenseKey)
        {
            keyRefused = true;
        }
    }

    public class Siaqodb
    {
        readonly List<object> objects = new List<object>();

        public Siaqodb(string path, long maxSize)
        {
            throw new InvalidOperationException("Siaqodb: " + (SiaqodbConfigurator.keyRefused ? "the licence key was refused" : "no licence key was set") +
                ", so the store at " + path + " can't be opened");
        }

        public IQueryable<T> Query<T>()
        {
            return objects.OfType<T>().AsQueryable();
        }

        public List<MetaType> GetAllTypes()
        {
            return objects.Select(o => o.GetType()).Distinct().Select(t => new MetaType(t.Name)).ToList();
        }

        public void DropType(Type type, ITransaction transaction)
        {
            objects.RemoveAll(o => o.GetType() == type);
        }

        public void Delete(object obj)
        {
            objects.Remove(obj);
        }

        /// <summary>The store keeps nothing on disk, so there is nothing to write.</summary>
        public void Flush()
        {
        }

        public ITransaction BeginTransaction()
        {
            return new Transaction();
        }

        public void Close()
        {
            objects.Clear();
        }

        /// <summary>Changes apply at once, so committing has nothing left to do.</summary>
        sealed class Transaction : ITransaction
        {
            public void Commit()
            {
            }
        }
    }

    /// <summary>A stored type, by name.</summary>
    public class MetaType
    {
        public readonly string Name;

        public MetaType(string name)
        {
            Name = name;
        }
    }
}
