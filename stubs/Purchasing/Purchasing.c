/*
 * Stand-in for the billing service's native plug-in "Purchasing" (a host, not rebuilt here).
 * PurchasingManager hands it the game's callbacks through nSetDelegates; it keeps them, and the
 * billing stand-in on the C# side reads them back (Purchasing_GetDelegate) to answer as the
 * billing service would. Nothing here answers by itself.
 */
#include <stddef.h>

#define DELEGATE_COUNT 7

static void *delegates[DELEGATE_COUNT];

void nSetDelegates(void *initializationSucceeded, void *initializationFailed, void *productReceived,
                   void *productFailed, void *transactionPurchased, void *transactionRestored,
                   void *transactionFailed)
{
    delegates[0] = initializationSucceeded;
    delegates[1] = initializationFailed;
    delegates[2] = productReceived;
    delegates[3] = productFailed;
    delegates[4] = transactionPurchased;
    delegates[5] = transactionRestored;
    delegates[6] = transactionFailed;
}

void *Purchasing_GetDelegate(int index)
{
    return index >= 0 && index < DELEGATE_COUNT ? delegates[index] : NULL;
}
