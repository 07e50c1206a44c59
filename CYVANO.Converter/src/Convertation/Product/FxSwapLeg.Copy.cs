/*
 * Plain data holders for an FX swap: one leg with two exchanged currencies, a dealt currency,
 * value dates and a rate, plus the currency and rate parts. FxSwap reads these fields directly and
 * writes every string as given.
 */
using System;

namespace CYVANO.Converter.Convertation.Product
{
    public class FxSwapLeg
    {
        public FxSwapExchangedCurrency exchangedCurrency1;
        public FxSwapExchangedCurrency exchangedCurrency2;
        public string dealtCurrency;
        public string currency1ValueDate;
        public string currency2ValueDate;
        public FxSwapExchangeRate exchangeRate;
    }

    public class FxSwapExchangedCurrency
    {
        public string payerParty;
        public string receiverParty;
        public string paymentAmountCurrency;
        public string paymentAmount;
    }

    public class FxSwapExchangeRate
    {
        public string currency1;
        public string currency2;
        public string quoteBasis;
        public string rate;
    }
}
