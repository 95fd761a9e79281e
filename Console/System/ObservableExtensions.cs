/*
 * Wraps any sequence in a new ObservableCollection, copying its items once, at the call.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System;

public static class ObservableExtensions
{
    public static ObservableCollection<T> ToObservable<T>(this IEnumerable<T> items) => new ObservableCollection<T>(items);
}
