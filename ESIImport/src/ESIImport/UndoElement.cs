/*
 * Records one property change as a target object, a property name, an old value and a new value;
 * it only stores these values and never applies them. The three-argument constructor reads the old
 * value by reflection from the public property of that name on the target's runtime type, and the
 * four-argument constructor takes the old value as given.
 */
using System.Reflection;

namespace ESIImport
{
   public class UndoElement
   {
      private UndoElement()
      {

      }

      public object PropertyClass { get; private set; }
      public string ElementName { get; private set; }
      public object OldElementValue { get; private set; }
      public object NewElementValue { get; private set; }

      public UndoElement(object propertyClass, string elementName, object newElementValue)
      {
         var propInfo = propertyClass.GetType().GetProperty(elementName);
         propInfo.GetValue(propertyClass);

         PropertyClass = propertyClass;
         ElementName = elementName;
         OldElementValue = propInfo.GetValue(propertyClass);
         NewElementValue = newElementValue;
      }

      public UndoElement(object propertyClass, string elementName, object oldElementvalue, object newElementValue)
      {
         PropertyClass = propertyClass;
         ElementName = elementName;
         OldElementValue = oldElementvalue;
         NewElementValue = newElementValue;
      }
   }
}
