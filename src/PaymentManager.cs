/*
 * Declares the callback type that reports whether a payment succeeded.
 */
using UnityEngine.Purchasing;

public delegate void PaymentCallbackType(bool success);
