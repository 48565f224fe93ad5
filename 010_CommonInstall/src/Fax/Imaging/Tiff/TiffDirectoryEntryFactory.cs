/*
 * Decides which entry class represents a tag. A registered type takes priority, then a fixed table
 * of tags (several with default values), then a choice by value type for tags in TiffTag; anything
 * else gives null. Create(ushort) passes no type, count or offsets, so only registered or tabled
 * tags produce an entry through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fax.Localization;

namespace Fax.Imaging.Tiff
{
   public class TiffDirectoryEntryFactory
   {
      public void Register(TiffTag tag, Type type)
      {
         Register((ushort)tag, type);
      }

      /// <summary>
      /// Registering the same tag again overwrites the previous type. IsSubclassOf rejects
      /// TiffDirectoryEntry itself as well as unrelated types.
      /// </summary>
      public void Register(ushort tagId, Type type)
      {
         if (!type.IsSubclassOf(typeof(TiffDirectoryEntry))) {
            throw new InvalidOperationException((string)new LocalizedString(GetType(), "WrongType", "Entry type must be derived from TiffDirectoryEntry."));
         }

         this.types[tagId] = type;
      }

      public TiffDirectoryEntry Create(ushort tag)
      {
         return PrivateCreate(tag);
      }

      public TiffDirectoryEntry Create(ushort tag, ushort valueType, uint count, uint valueOffset, long offset)
      {
         return PrivateCreate(tag, valueType, count, valueOffset, offset);
      }

      private TiffDirectoryEntry PrivateCreate(
         ushort tag,
         ushort? valueType = null,
         uint? count = null,
         uint? valueOffset = null,
         long? offset = null)
      {
         Type registeredType;
         if (this.types.TryGetValue(tag, out registeredType)) {
            // Registered types get the read tag, type, count and offsets through a constructor
            // that takes them; a type without one is built with its parameterless constructor.
            var fileArgs = new object[] { tag, valueType, count, valueOffset, offset };
            var fileArgTypes = new[] { typeof(ushort), typeof(ushort?), typeof(uint?), typeof(uint?), typeof(long?) };
            // A public constructor qualifies when its first five parameters are exactly (ushort,
            // ushort?, uint?, uint?, long?) and every later parameter is optional. For example,
            // adding "ushort[] defaultValues = null" as a sixth parameter still matches.
            var ctor = registeredType.GetConstructors().FirstOrDefault(c => c.GetParameters().Length >= fileArgs.Length
               && c.GetParameters().Take(fileArgs.Length).Select(p => p.ParameterType).SequenceEqual(fileArgTypes)
               && c.GetParameters().Skip(fileArgs.Length).All(p => p.IsOptional));
            if (ctor != null) {
               // Optional parameters after the first five receive their declared default values.
               return (TiffDirectoryEntry)ctor.Invoke(fileArgs.Concat(ctor.GetParameters().Skip(fileArgs.Length).Select(p => p.DefaultValue)).ToArray());
            }
            // When no such constructor exists, a public parameterless constructor is required,
            // otherwise Activator throws.
            return (TiffDirectoryEntry)Activator.CreateInstance(registeredType);
         }

         switch (tag) {
            case (ushort)TiffTag.Compression:
               return new TiffCompressionEntry(tag, valueType, count, valueOffset, offset);
            case (ushort)TiffTag.PhotometricInterpretation:
               return new TiffPhotometricInterpretationEntry(tag, valueType, count, valueOffset, offset);
            case (ushort)TiffTag.FillOrder:
               return new TiffFillOrderEntry(tag, valueType, count, valueOffset, offset);
            case (ushort)TiffTag.StripOffsets:
               // StripOffsets, RowsPerStrip and StripByteCounts are all given the Long value type
               // whatever the file declared.
               return new TiffFlexibleUIntEntry(tag, (ushort)TiffValueType.Long, count, valueOffset, offset);
            case (ushort)TiffTag.Orientation:
               return new TiffOrientationEntry(tag, valueType, count, valueOffset, offset);
            case (ushort)TiffTag.SamplesPerPixel:
               return new TiffShortEntry(tag, valueType, count, valueOffset, offset, new ushort[] { 1 });
            case (ushort)TiffTag.RowsPerStrip:
               // A default of uint.MaxValue rows per strip makes TotalStrips come out as 1 for any
               // ImageLength from 1 up to that value.
               return new TiffFlexibleUIntEntry(tag, (ushort)TiffValueType.Long, count, valueOffset, offset, new uint[] { uint.MaxValue });
            case (ushort)TiffTag.StripByteCounts:
               return new TiffFlexibleUIntEntry(tag, (ushort)TiffValueType.Long, count, valueOffset, offset);
            case (ushort)TiffTag.BitsPerSample:
               return new TiffShortEntry(tag, valueType, count, valueOffset, offset, new ushort[] { 1 });
            case (ushort)TiffTag.PlanarConfiguration:
               return new TiffShortEntry(tag, valueType, count, valueOffset, offset, new ushort[] { 1 });
            case (ushort)TiffTag.T4Options:
               return new TiffLongEntry(tag, valueType, count, valueOffset, offset, new uint[] { 0 });
            case (ushort)TiffTag.T6Options:
               return new TiffLongEntry(tag, valueType, count, valueOffset, offset, new uint[] { 0 });
            case (ushort)TiffTag.ResolutionUnit:
               return new TiffResolutionUnitEntry(tag, valueType, count, valueOffset, offset);
            case (ushort)TiffTag.PageNumber2:
               // The two values hold the page number and the page count, which TiffDirectoryInfo
               // reads by index.
               return new TiffShortEntry(tag, valueType, count, valueOffset, offset, new ushort[] { 0, 0 });
            case (ushort)TiffTag.Predictor:
               return new TiffShortEntry(tag, valueType, count, valueOffset, offset, new ushort[] { 1 });
            case (ushort)TiffTag.ImageType:
               return new TiffImageTypeEntry(tag, valueType, count, valueOffset, offset);
         }

         // The fallback applies only when the tag is a member of TiffTag and the value type is a
         // member of TiffValueType.
         if (valueType.HasValue && Enum.IsDefined(typeof(TiffTag), tag) && Enum.IsDefined(typeof(TiffValueType), valueType)) {
            switch ((TiffValueType)valueType) {
               case TiffValueType.Ascii:
                  return new TiffAsciiEntry(tag, valueType, count, valueOffset, offset);
               case TiffValueType.Byte:
               case TiffValueType.Short:
               case TiffValueType.Long:
                  // Byte, Short and Long all map to one flexible unsigned class, and the three
                  // signed types map to one signed class.
                  return new TiffFlexibleUIntEntry(tag, valueType, count, valueOffset, offset);
               case TiffValueType.Rational:
                  return new TiffRationalEntry(tag, valueType, count, valueOffset, offset);
               case TiffValueType.SByte:
               case TiffValueType.SShort:
               case TiffValueType.SLong:
                  return new TiffFlexibleSIntEntry(tag, valueType, count, valueOffset, offset);
               case TiffValueType.SRational:
                  return new TiffSRationalEntry(tag, valueType, count, valueOffset, offset);
               case TiffValueType.Float:
                  return new TiffFloatEntry(tag, valueType, count, valueOffset, offset);
               case TiffValueType.Double:
                  return new TiffDoubleEntry(tag, valueType, count, valueOffset, offset);
            }
         }

         return null;
      }

      private readonly Dictionary<ushort, Type> types = new Dictionary<ushort, Type>();
   }
}
