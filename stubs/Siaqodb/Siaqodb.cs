// Stand-in for the Siaqodb object store (the licensed library is not here): its licence stays in force
// and no key is made, so every key is refused and opening a store throws; the members of an open store
// answer as an empty one.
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
        public Siaqodb(string path, long maxSize)
        {
            throw new InvalidOperationException("Siaqodb: " + (SiaqodbConfigurator.keyRefused ? "the licence key was refused" : "no licence key was set") +
                ", so the store at " + path + " can't be opened");
        }

        public IQueryable<T> Query<T>()
        {
            return new List<T>().AsQueryable();
        }

        public List<MetaType> GetAllTypes()
        {
            return new List<MetaType>();
        }

        public void DropType(Type type, ITransaction transaction)
        {
        }

        public void Delete(object obj)
        {
        }

        public void Flush()
        {
        }

        public ITransaction BeginTransaction()
        {
            return new Transaction();
        }

        public void Close()
        {
        }

        /// <summary>The empty store changes nothing, so committing has nothing to do.</summary>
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
        public string Name;
    }
}
