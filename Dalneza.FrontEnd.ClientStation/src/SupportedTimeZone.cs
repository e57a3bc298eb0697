using System;
using System.Globalization;
using System.Linq;

using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
   //*************************************************************************
   // Class Dalneza.FrontEnd.ClientStation.SupportedTimeZone
   //
   /// <summary>
   /// A class containing both a <see cref="TimeZoneId"/> (enumeration) and its corresponding
   /// display value (string).
   /// </summary>
   //*************************************************************************
   public class SupportedTimeZone
   {
      //*************************************************************************
      // Property ID
      /// <summary>
      /// Gets the Dalneza.Mits2.Communication.Clients.TimeZoneId from the 
      /// <see cref="Dalneza.FrontEnd.ClientStation.SupportedTimeZone"/>.
      /// </summary>
      //*************************************************************************
      public Dalneza.Mits2.Communication.Clients.TimeZoneId Id { get; private set; }

      //*************************************************************************
      // Property DisplayValue
      /// <summary>
      /// Gets the display value for the time zone from the
      /// <see cref="Dalneza.FrontEnd.ClientStation.SupportedTimeZone"/>.
      /// </summary>
      //*************************************************************************
      public string DisplayValue { get; private set; }

      //*************************************************************************
      /// <summary>
      /// SupportedTimeZone constructor.
      /// </summary>
      /// <param name="id">An Dalneza.Mits2.Communication.Clients.TimeZoneId.</param>
      /// <param name="displayValue">A display value corresponding to the timezone.</param>
      //*************************************************************************
      public SupportedTimeZone(Dalneza.Mits2.Communication.Clients.TimeZoneId id, string displayValue)
      {
         // Neither value is checked, so DisplayValue may be null.
         Id = id;
         DisplayValue = displayValue;
      }

      //*************************************************************************
      /// <summary>
      /// Equals, SupportedTimeZone.
      /// </summary>
      /// <param name="obj"></param>
      /// <returns>bool, true if objects are equal; false otherwise.</returns>
      //*************************************************************************
      public override bool Equals(object obj)
      {
         if (obj == null)
         {
            return false;
         }

         // Any object that is not a SupportedTimeZone becomes null here and is never equal.
         SupportedTimeZone other = obj as SupportedTimeZone;

         // This goes through the overloaded ==, which returns true for a null other because both
         // sides are the same null reference.
         if (other == (SupportedTimeZone)null)
         {
            return false;
         }

         return this.Id == other.Id;
      }

      //*************************************************************************
      /// <summary>
      /// Equals, SupportedTimeZone.
      /// </summary>
      /// <param name="other"></param>
      /// <returns>bool, true if objects are equal; false otherwise.</returns>
      //*************************************************************************
      public bool Equals(SupportedTimeZone other)
      {
         // The cast skips the overloaded == so a null check does not re-enter the operator.
         if ((object)other == null)
         {
            return false;
         }

         return this.Id == other.Id;
      }

      //*************************************************************************
      /// <summary>
      /// != operator, SupportedTimeZone.
      /// </summary>
      /// <param name="first"></param>
      /// <param name="second"></param>
      /// <returns>bool, true if objects are not equal; false otherwise.</returns>
      //*************************************************************************
      public static bool operator !=(SupportedTimeZone first, SupportedTimeZone second)
      {
         // Defined through == so that null handling stays identical for both operators.
         return !(first == second);
      }

      //*************************************************************************
      /// <summary>
      /// == operator, SupportedTimeZone.
      /// </summary>
      /// <param name="first"></param>
      /// <param name="second"></param>
      /// <returns>bool, true if objects are equal; false otherwise.</returns>
      //*************************************************************************
      public static bool operator ==(SupportedTimeZone first, SupportedTimeZone second)
      {
         // The object casts force a reference comparison. Without them this line would call this
         // operator again and recurse without end. Two nulls, or the same instance, count as equal
         // here.
         if ((object)first == (object)second)
         {
            return true;
         }

         // With exactly one side null the pair is unequal. The casts again keep the check off this
         // overload.
         if ((object)first == null || (object)second == null)
         {
            return false;
         }

         // This dispatches to the Equals(object) override, so only Id is compared. Entries with
         // the same Id but different DisplayValue text are equal.
         return object.Equals(first, second);
      }

      //*************************************************************************
      /// <summary>
      /// Gets the hash code.
      /// </summary>
      /// <returns>A hashcode.</returns>
      //*************************************************************************
      public override int GetHashCode()
      {
         // The hash comes from Id alone to match Equals, so entries that compare equal always hash
         // alike.
         return Id.GetHashCode();
      }

      //*************************************************************************
      /// <summary>
      /// ToString override.
      /// </summary>
      /// <returns>A string.</returns>
      //*************************************************************************
      public override string ToString()
      {
         // InvariantCulture keeps the text the same under any user culture. A null DisplayValue
         // prints as empty.
         return string.Format(CultureInfo.InvariantCulture, "(SupportedTimeZone, ID=({0}), DisplayValue={1})", 
            this.Id, this.DisplayValue);
      }
   }
}
