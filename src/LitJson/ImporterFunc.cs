/*
 * Delegates mapping one input to a value: an internal object form and a public generic form.
 */
using System;

namespace LitJson
{
	internal delegate Object ImporterFunc (Object input);
	public delegate TValue ImporterFunc<TJson,TValue> (TJson input);
}
