namespace GalsaNia.Quatatia.Helper
{
	using System;
	using System.Linq;
	using System.Reflection;

	public static class Reflection
	{
		/// <summary>
		/// Copies the properties.
		/// </summary>
		/// <param name="source">Source.</param>
		/// <param name="destination">Destination.</param>
		public static void CopyProperties(this Object source, Object destination)
		{
		    // If any this null throw an exception
		    if (source == null || destination == null)
		        throw new Exception("Source or/and Destination Objects are null");
		    // Getting the Types of the objects
		    Type typeDest = destination.GetType();
		    Type typeSrc = source.GetType();

		    // Iterate the Properties of the source instance and  
		    // populate their destination counterparts from them
		    var srcProps = typeSrc.GetProperties().Select(srcProp => new 
		    {
		        srcProp,
		        targetProperty = typeDest.GetProperty(srcProp.Name)
		    })
		    .Where(a => a.srcProp.CanRead
		                && a.targetProperty != null
		                && (a.targetProperty.GetSetMethod(true) != null && !a.targetProperty.GetSetMethod(true).IsPrivate)
		                && ((a.targetProperty.GetSetMethod(true).Attributes & MethodAttributes.Static) == 0)
		                && a.targetProperty.PropertyType.IsAssignableFrom(a.srcProp.PropertyType)).Select(a => new 
		    {
		        sourceProperty = a.srcProp,
		        targetProperty = a.targetProperty
		    });
			
		    //set the properties of the destination that have same name
		    foreach (var props in srcProps)
		        props.targetProperty.SetValue(destination, props.sourceProperty.GetValue(source, null), null);
		}
	}
}
