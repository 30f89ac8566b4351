/*
 * An attribute taking a type; the constructor discards the argument.
 */
using System;

public sealed class MonoPInvokeCallbackAttribute : System.Attribute {
  public MonoPInvokeCallbackAttribute(Type type) {}
}
