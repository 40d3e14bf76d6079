// Stand-in for Siaqodb's transactions (the licensed library is not here): what a transaction offers the
// caller.
namespace Sqo.Transactions
{
    public interface ITransaction
    {
        void Commit();
    }
}
