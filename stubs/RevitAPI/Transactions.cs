// Stand-in for the Autodesk Revit 2026 API (RevitAPI.dll): transactions and transaction groups that only keep their status; rolling back does not undo changes to the in-memory model.
using System;
namespace Autodesk.Revit.DB
{
    public abstract class TransactionBase : IDisposable
    {
        TransactionStatus status = TransactionStatus.Uninitialized;
        protected TransactionBase(Document document, string name) { _ = document ?? throw new ArgumentNullException(nameof(document)); Name = name; }
        public string Name { get; }
        public TransactionStatus GetStatus() => status;
        /// <summary>
        /// Any number of transactions can be started on the same document here, whereas Revit
        /// throws if one is started while another is open.
        /// </summary>
        public TransactionStatus Start()
        {
            if (status != TransactionStatus.Uninitialized) throw new Autodesk.Revit.Exceptions.InvalidOperationException("'" + Name + "' has already been started.");
            return status = TransactionStatus.Started;
        }
        protected TransactionStatus End(TransactionStatus to)
        {
            if (status != TransactionStatus.Started) throw new Autodesk.Revit.Exceptions.InvalidOperationException("'" + Name + "' has not been started or has already ended.");
            return status = to;
        }
        public TransactionStatus Commit() => End(TransactionStatus.Committed);
        public TransactionStatus RollBack() => End(TransactionStatus.RolledBack);
        public void Dispose() { if (status == TransactionStatus.Started) status = TransactionStatus.RolledBack; }
    }
    public class Transaction : TransactionBase
    {
        public Transaction(Document document, string name = "") : base(document, name) { }
    }
    public class TransactionGroup : TransactionBase
    {
        public TransactionGroup(Document document, string name = "") : base(document, name) { }
        public TransactionStatus Assimilate() => End(TransactionStatus.Committed);
    }
}
