/*
 * Declares two exception types that have only parameterless constructors, so each carries the
 * default exception message and no inner exception.
 */
using System;
using System.ComponentModel.Design;
using System.Resources;
namespace Xamarin.Forms.Previewer
{
	public class XamarinFormsDefaultConstructorNotFoundException 
		: Exception
	{
		public XamarinFormsDefaultConstructorNotFoundException ()
		{
		}
	}

	public class XamarinFormsBaseClassNotFoundException 
		: Exception
	{
		public XamarinFormsBaseClassNotFoundException ()
		{
		}
	}



}
