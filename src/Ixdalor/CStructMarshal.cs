/*
 * Converts native array structs, read from unmanaged memory, into managed lists of strings, ints,
 * doubles or bools. Each struct copies a native layout of a reference count, a native reference, a
 * length and an elements pointer, so the order of its fields must match that layout. Factory
 * copies the struct from the given pointer with Marshal.PtrToStructure, and toList walks the
 * elements at a fixed stride and passes each value through the matching Convert method. A length
 * of zero or less, or a null elements pointer, gives an empty list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Ixdalor{
  /* Defines marshals used in the application code */

	[StructLayoutAttribute(LayoutKind.Sequential)]
	public struct String_Array{
		/// <summary>
		/// This field is not read here, but it places length and elements at their native offsets.
		/// </summary>
		private uint __CAPI_REFCOUNT;
		private System.IntPtr __CAPI_NATIVEREF;

		public int length;
		public IntPtr elements;

    public static List<string> Factory(System.IntPtr cobj){
      return ((String_Array)Marshal.PtrToStructure(cobj, typeof(String_Array))).toList();
    }
    
    public static string StringFactory(System.IntPtr cobj){
      CString c_struct = (CString)Marshal.PtrToStructure(cobj,typeof(CString));

      // Stores the source pointer on the copied struct before it is converted.
      c_struct.thisObj = cobj;

      string cs_string = StringFactory(c_struct);

      return cs_string;
    }

    /* PRIVATE METHODS */
    private static string StringFactory(CString cobj){
      return Convert.toCS_String(cobj.c_str);
    }


		private List<string> toList(){

			// Returns an empty list rather than null, so callers can iterate without checks.
			if(length <= 0 || elements == System.IntPtr.Zero){
				return new List<string>();
			}

			List<string> list = new List<string>(length);
			// Each slot is read as a pointer-sized value and used as an address, so slot 3 starts at byte
			// 3 * IntPtr.Size.
			uint ptrOffset = (uint)IntPtr.Size;

			for(int i = 0;i < length;i++){
				uint elementOffset = (uint)i * ptrOffset;

        IntPtr obj = Marshal.ReadIntPtr(elements, (int)elementOffset);

				string str = StringFactory(obj);

				// Null strings are dropped, so the list can be shorter than length.
				if(str != null){
					list.Add(str);
				}else{
					continue;
				}
			}
			return list;
		}

	} // END struct String_Array


	[StructLayoutAttribute(LayoutKind.Sequential)]
	public struct Integer_Array{
		private uint __CAPI_REFCOUNT;
		private System.IntPtr __CAPI_NATIVEREF;

		public int length;
		public IntPtr elements;

    public static List <int> Factory (System.IntPtr cobj){
			return ((Integer_Array)Marshal.PtrToStructure (cobj, typeof (Integer_Array))).toList();
		}

		private List<int> toList(){

			if(length <= 0 || elements == System.IntPtr.Zero){
				return new List<int>();
			}

			List<int> list = new List<int>(length);
			// The stride is 4 bytes, so element 2 is read at offset 8.
			uint ptrOffset = sizeof(int);

			for(int i = 0;i < length;i++){
				uint elementOffset = (uint)i * ptrOffset;

				// Converting the int to bytes and back gives the same value.
				int obj = System.BitConverter.ToInt32(System.BitConverter.GetBytes(Marshal.ReadInt32(elements, (int)elementOffset)), 0);
				list.Add(Convert.toCS_Integer(obj));
			}
			return list;
		}

	} // END struct Integer_Array


	[StructLayoutAttribute(LayoutKind.Sequential)]
	public struct Double_Array{
		private uint __CAPI_REFCOUNT;
		private System.IntPtr __CAPI_NATIVEREF;

		public int length;
		public IntPtr elements;

		public static List <double> Factory ( System.IntPtr cobj ){
      return ( (Double_Array)Marshal.PtrToStructure (cobj, typeof (Double_Array))).toList();
		}

		private List<double> toList(){
      			
			if(length <= 0 || elements == System.IntPtr.Zero){
				return new List<double>();
			}

			List<double> list = new List<double>(length);
			uint ptrOffset = sizeof(double);

			for(int i = 0;i < length;i++){
				uint elementOffset = (uint)i * ptrOffset;

        // Reads 8 bytes as a long and reinterprets the bits as a double.
        byte[] doubleBytes =  System.BitConverter.GetBytes (Marshal.ReadInt64(elements, (int)elementOffset));
        double obj = System.BitConverter.ToDouble(doubleBytes, 0);

				list.Add(Convert.toCS_Double(obj));
			}
			return list;
		}
	} // END struct Double_Array


	[StructLayoutAttribute(LayoutKind.Sequential)]
	public struct Bool_Array{
		private uint __CAPI_REFCOUNT;
		private System.IntPtr __CAPI_NATIVEREF;

		public int length;
		public IntPtr elements;

		public static List <bool> Factory ( System.IntPtr cobj ){
      Bool_Array test = (Bool_Array)Marshal.PtrToStructure (cobj, typeof (Bool_Array));
      return test.toList();
		}

		private List<bool> toList(){

			if(length <= 0 || elements == System.IntPtr.Zero){
				return new List<bool>();
			}

			List<bool> list = new List<bool>(length);
			// sizeof(bool) is 1 in C#, so each native bool takes one byte.
			uint ptrOffset = sizeof(bool);

			for(int i = 0;i < length;i++){
				uint elementOffset = (uint)i * ptrOffset;

        // On a little-endian platform the first byte of the short is the byte that was read, so
        // zero gives false and any nonzero byte gives true.
        byte[] byteRep = System.BitConverter.GetBytes ((short)Marshal.ReadByte (elements, (int)elementOffset));
        bool obj = System.BitConverter.ToBoolean(byteRep, 0);

				list.Add(Convert.toCS_Bool(obj));
			}
			return list;
		}

	} // END struct Bool_Array

} // END Namespace Ixdalor
