using System;

namespace CYVANO.PublicAPI
{
    public sealed class SignerInfo
    {
        public SignerInfo(Party party, Account account)
        {
            if (party == null) throw new ArgumentNullException(nameof(party));
            if (account == null) throw new ArgumentNullException(nameof(account));
            Party = party;
            Account = account;
        }

        public Party Party { get; }

        public Account Account { get; }
    }
}
