using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;


namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Registry manager
	/// </summary>
	public sealed class RegistryHelper
	{
		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="companyKey">Company key</param>
		/// <param name="applicationKey">Application key</param>
		public RegistryHelper(string companyKey, string applicationKey)
			: this(companyKey, applicationKey, true)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="companyKey">Company key</param>
		/// <param name="applicationKey">Application key</param>
		/// <param name="currentUser">True for current user, false for local machine</param>
		public RegistryHelper(string companyKey, string applicationKey, bool currentUser)
		{
			// Null or empty keys are accepted here; the dictionary methods reject them later with
			// InvalidOperationException, and the path methods with ArgumentNullException.
			_companyKey = companyKey;
			_applicationKey = applicationKey;
			_currentUser = currentUser;
		}

		#endregion

		#region Public Methods

		///<summary>
		/// Gets a string value from the current key and subkey
		///</summary>
		///<param name="appSubKeyName"></param>
		///<param name="keyName"></param>
		///<returns>string</returns>
		public string GetStringSetting(string appSubKeyName, string keyName)
		{
			return (GetStringSetting(_companyKey, _applicationKey, appSubKeyName, keyName, _currentUser));
		}

		/// <summary>
		/// Set the string value to the current key and app subkey
		/// </summary>
		/// <param name="appSubKeyName"></param>
		/// <param name="keyName"></param>
		/// <param name="text"></param>
		public void SetStringSetting(string appSubKeyName, string keyName, string text)
		{
			SetStringSetting(_companyKey, _applicationKey, appSubKeyName, keyName, text, _currentUser);
		}

		///<summary>
		/// Gets an integer value from the current key and subkey
		///</summary>
		///<param name="appSubKeyName"></param>
		///<param name="keyName"></param>
		///<param name="defaultValue"></param>
		///<returns>retrieved int or default</returns>
		public int GetIntegerSetting(string appSubKeyName, string keyName, int defaultValue)
		{
			return (GetIntegerSetting(_companyKey, _applicationKey, appSubKeyName, keyName, defaultValue, _currentUser));
		}

		/// <summary>
		/// Set the int value to the current key and app subkey
		/// </summary>
		/// <param name="appSubKeyName"></param>
		/// <param name="keyName"></param>
		/// <param name="data"></param>
		public void SetIntegerSetting(string appSubKeyName, string keyName, int data)
		{
			SetIntegerSetting(_companyKey, _applicationKey, appSubKeyName, keyName, data, _currentUser);
		}

		///<summary>
		/// Gets a bool value from the current key and subkey
		///</summary>
		///<param name="appSubKeyName"></param>
		///<param name="keyName"></param>
		///<param name="defaultValue">default value</param>
		///<returns></returns>
		public bool GetBooleanSetting(string appSubKeyName, string keyName, bool defaultValue)
		{
			return (GetBooleanSetting(_companyKey, _applicationKey, appSubKeyName, keyName, defaultValue, _currentUser));
		}

		/// <summary>
		/// Set the bool value to the current key and subkey
		/// </summary>
		/// <param name="appSubKeyName"></param>
		/// <param name="keyName"></param>
		/// <param name="data"></param>
		public void SetBooleanSetting(string appSubKeyName, string keyName, bool data)
		{
			SetBooleanSetting(_companyKey, _applicationKey, appSubKeyName, keyName, data, _currentUser);
		}


		///<summary>
		/// Deletes a registry value in the current key and subkey
		///</summary>
		///<param name="appSubKeyName"></param>
		///<param name="valueName"></param>
		public void DeleteValue(string appSubKeyName, string valueName)
		{
			DeleteValue(_companyKey, _applicationKey, appSubKeyName, valueName, _currentUser);
		}

		/// <summary>
		/// Fills a strongly typed Dictionary from the given registry subkey
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="listSubKeyName"></param>
		/// <param name="list"></param>
		public void GetDictionary<T>(string listSubKeyName, Dictionary<string, T> list)
		{
			if (listSubKeyName == null)
				throw (new ArgumentNullException("listSubKeyName"));
			if (list == null)
				throw (new ArgumentNullException("list"));

			if (String.IsNullOrEmpty(_companyKey))
				throw (new InvalidOperationException("_companyKey is not defined"));
			if (String.IsNullOrEmpty(_applicationKey))
				throw (new InvalidOperationException("_applicationKey is not defined"));


			// The dictionary is cleared even when the key path doesn't exist, so an absent list
			// reads as empty.
			list.Clear();

			// This always reads the current user hive, whatever _currentUser was set to in the
			// constructor.
			using (RegistryKey mainKey = Registry.CurrentUser.OpenSubKey(CurrentUserMainKey))
			{
				if (mainKey != null)
				{
					using (RegistryKey companyKey = mainKey.OpenSubKey(_companyKey))
					{
						if (companyKey != null)
						{
							using (RegistryKey dirKey = companyKey.OpenSubKey(_applicationKey))
							{
								if (dirKey != null)
								{
									RegistryKey listKey = dirKey.OpenSubKey(listSubKeyName);
									if (listKey != null)
									{
										// Get values
										string[] valueNames = listKey.GetValueNames();
										foreach (string name in valueNames)
										{
											try
											{
												// A missing value can't occur here since names come
												// from GetValueNames. default(T) only applies if a
												// value vanishes between listing and reading.
												object value = listKey.GetValue(name, default(T));
												// A value that can't convert to T with a
												// FormatException is skipped silently, so the
												// dictionary may hold fewer entries than the key.
												// Other conversion errors, such as
												// InvalidCastException, propagate.
												T typedValue = (T)Convert.ChangeType(value, typeof(T));
												// Add cannot hit a duplicate, because registry value
												// names within one key are unique.
												list.Add(name, typedValue);
											}
											catch (FormatException)
											{ }
											catch (SecurityException e)
											{
												ClientStation.Log.Error("RegistryHelper.GetDictionary<T>() failed", e);
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Fills a strongly typed Dictionary
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="listSubKey"></param>
		/// <param name="list"></param>
		public static void GetDictionary<T>(RegistryKey listSubKey, Dictionary<string, T> list)
		{
			if (listSubKey == null)
				throw (new ArgumentNullException("listSubKey"));
			if (list == null)
				throw (new ArgumentNullException("list"));

			list.Clear();

			using (RegistryKey currentUserKey = Registry.CurrentUser.OpenSubKey(CurrentUserMainKey))
			{
				// Get values
				string[] valueNames = listSubKey.GetValueNames();
				foreach (string name in valueNames)
				{
					try
					{
						object value = listSubKey.GetValue(name, default(T));
						T typedValue = (T)Convert.ChangeType(value, typeof(T));
						list.Add(name, typedValue);
					}
					catch (FormatException)
					{ }
					catch (SecurityException e)
					{
						ClientStation.Log.Error("RegistryHelper.GetDictionary<T>() failed", e);
					}
				}
			}
		}


		/// <summary>
		/// Saves a strongly typed Dictionary to the given registry subkey
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="listSubKeyName"></param>
		/// <param name="list"></param>
		public void SetDictionary<T>(string listSubKeyName, Dictionary<string, T> list)
		{
			if (listSubKeyName == null)
				throw (new ArgumentNullException("listSubKeyName"));
			if (list == null)
				throw (new ArgumentNullException("list"));

			if (String.IsNullOrEmpty(_companyKey))
				throw (new InvalidOperationException("_companyKey is not defined"));
			if (String.IsNullOrEmpty(_applicationKey))
				throw (new InvalidOperationException("_applicationKey is not defined"));


			using (RegistryKey mainKey = Registry.CurrentUser.OpenSubKey(CurrentUserMainKey))
			{
				if (mainKey != null)
				{
					using (RegistryKey companyKey = mainKey.OpenSubKey(_companyKey))
					{
						if (companyKey != null)
						{
							// The company key is opened read-only and only the application key
							// writable. The list key is created only if the application key
							// already exists; otherwise nothing is saved.
							using (RegistryKey dirKey = companyKey.OpenSubKey(_applicationKey, true))
							{
								if (dirKey != null)
								{
									RegistryKey listKey = dirKey.OpenSubKey(listSubKeyName, true);
									if (listKey == null)
										listKey = dirKey.CreateSubKey(listSubKeyName);

									// Save values
									if (listKey != null)
									{
										// Get value names to see what was there before
										string[] valueNames = listKey.GetValueNames();

										// Add/update all names and values from dictionary
										foreach (KeyValuePair<string, T> entry in list)
											listKey.SetValue(entry.Key, entry.Value);

										// If the registry now holds a different number of values
										// than the dictionary, check for any that need to be deleted.
										if (listKey.ValueCount != list.Count)
										{
											// Look through each value in the registry
											foreach (string name in valueNames)
											{
												// Check if that registry value is in the dictionary passed in.
												bool found = false;
												// The comparison is a case-sensitive string Equals
												// over the whole dictionary for each registry name,
												// which is O(n·m).
												foreach (KeyValuePair<string, T> entry in list)
													found |= name.Equals(entry.Key);

												// If this registry value is no longer in use
												// get rid of it.
												if (!found)
													listKey.DeleteValue(name);
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Saves a strongly typed Dictionary to the given registry key
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="listSubKey"></param>
		/// <param name="list"></param>
		public static void SetDictionary<T>(RegistryKey listSubKey, Dictionary<string, T> list)
		{
			if (listSubKey == null)
				throw (new ArgumentNullException("listSubKey"));
			if (list == null)
				throw (new ArgumentNullException("list"));


			// Get value names to see what was there before
			string[] valueNames = listSubKey.GetValueNames();

			// Add/update all names and values from dictionary
			foreach (KeyValuePair<string, T> entry in list)
				listSubKey.SetValue(entry.Key, entry.Value);

			// If the registry now holds a different number of values
			// than the dictionary, check for any that need to be deleted.
			if (listSubKey.ValueCount != list.Count)
			{
				// Look through each value in the registry
				foreach (string name in valueNames)
				{
					// Check if that registry value is in the dictionary passed in.
					bool found = false;
					foreach (KeyValuePair<string, T> entry in list)
						found |= name.Equals(entry.Key);

					// If this registry value is no longer in use
					// get rid of it.
					if (!found)
						listSubKey.DeleteValue(name);
				}
			}
		}

		///<summary>
		/// Gets a string value from a key key and subkey
		///</summary>
		///<param name="partnerName"></param>
		///<param name="applicationName"></param>
		///<param name="appSubKeyName"></param>
		///<param name="keyName"></param>
		///<returns>retrieved value or empty string</returns>
		public static string GetStringSetting(string partnerName, string applicationName, string appSubKeyName, string keyName)
		{
			return (GetStringSetting(partnerName, applicationName, appSubKeyName, keyName, true));
		}

		///<summary>
		/// Gets a string value from the given key and subkey
		///</summary>
		///<param name="partnerName"></param>
		///<param name="applicationName"></param>
		///<param name="appSubKeyName"></param>
		///<param name="keyName"></param>
		///<param name="currentUser"></param>
		///<returns>string</returns>
		public static string GetStringSetting(string partnerName, string applicationName, string appSubKeyName, string keyName, bool currentUser)
		{
			if (keyName == null)
				throw (new ArgumentNullException("keyName"));

			// Returns "" rather than null when the key is missing or access is denied.
			string returnValue = "";
			try
			{
				using (RegistryKey subKey = OpenApplicationSubKey(partnerName, applicationName, appSubKeyName, currentUser))
				{
					if (subKey != null)
					{
						// A missing value yields "" through the default. Any stored type is turned
						// into text with ToString, so a DWORD 5 reads back as "5".
						returnValue = subKey.GetValue(keyName, "").ToString();
					}
				}
			}
			catch (SecurityException e)
			{
				ClientStation.Log.Error("RegistryHelper.GetStringSetting() failed", e);
			}

			return (returnValue);
		}

		public static string GetStringSetting(RegistryKey subKey, string keyName, string defaultValue)
		{
			if (keyName == null)
				throw (new ArgumentNullException("keyName"));

			// subKey is not null-checked, and a null defaultValue with a missing value throws
			// NullReferenceException at ToString.
			string returnValue = subKey.GetValue(keyName, defaultValue).ToString();
			return (returnValue);
		}

		/// <summary>
		/// Returns the default value when the value does not exist
		/// </summary>
		/// <param name="subKey"></param>
		/// <param name="keyName"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static string GetStringSettingEx(RegistryKey subKey, string keyName, string defaultValue)
		{
			if (keyName == null)
				throw (new ArgumentNullException("keyName"));

			string returnValue = defaultValue;
			List<string> l = new List<string>(subKey.GetValueNames());
			// defaultValue is returned only when the value name is absent. A present value is
			// returned even if it is empty.
			if (l.Contains(keyName))
				returnValue = GetStringSetting(subKey, keyName, String.IsNullOrEmpty(defaultValue) ? String.Empty : defaultValue);

			return (returnValue);
		}

		///<summary>
		/// Sets the given valueName from the given keyName to the given value from the given appSubKeyName and partnerName and currentUser
		///</summary>
		///<param name="partnerName"></param>
		///<param name="applicationName"></param>
		///<param name="appSubKeyName"></param>
		///<param name="keyName"></param>
		///<param name="text"></param>
		public static void SetStringSetting(string partnerName, string applicationName, string appSubKeyName, string keyName, string text)
		{
			SetStringSetting(partnerName, applicationName, appSubKeyName, keyName, text, true);
		}

		/// <summary>
		/// Sets the given valueName from the given keyName to the given value from the given appSubKeyName and partnerName and currentUser
		/// </summary>
		/// <param name="subKey"></param>
		/// <param name="keyName"></param>
		/// <param name="text"></param>
		public static void SetStringSetting(RegistryKey subKey, string keyName, string text)
		{
			if (keyName == null)
				throw (new ArgumentNullException("keyName"));

			if (text == null)
				throw (new ArgumentNullException("text"));

			subKey.SetValue(keyName, text);
		}


		///<summary>
		/// Sets the given valueName from the given keyName to the given value from the given appSubKeyName
		///</summary>
		///<param name="partnerName"></param>
		///<param name="applicationName"></param>
		///<param name="appSubKeyName"></param>
		///<param name="keyName"></param>
		///<param name="text"></param>
		///<param name="currentUser"></param>
		public static void SetStringSetting(string partnerName, string applicationName, string appSubKeyName, string keyName, string text, bool currentUser)
		{
			if (keyName == null)
				throw (new ArgumentNullException("keyName"));

			if (text == null)
				throw (new ArgumentNullException("text"));

			using (RegistryKey subKey = CreateApplicationSubKey(partnerName, applicationName, appSubKeyName, currentUser))
			{
				subKey.SetValue(keyName, text);
			}
		}

		///<summary>
		/// Gets a int value from the given key and subkey
		///</summary>
		///<param name="partnerName"></param>
		///<param name="applicationName"></param>
		///<param name="appSubKeyName"></param>
		///<param name="keyName"></param>
		///<param name="defaultValue"></param>
		///<returns>retrieved int or default</returns>
		public static int GetIntegerSetting(string partnerName, string applicationName, string appSubKeyName, string keyName, int defaultValue)
		{
			return (GetIntegerSetting(partnerName, applicationName, appSubKeyName, keyName, defaultValue, true));
		}

		///<summary>
		/// Gets a int value from the given key and subkey
		///</summary>
		///<param name="partnerName"></param>
		///<param name="applicationName"></param>
		///<param name="appSubKeyName"></param>
		///<param name="keyName"></param>
		///<param name="defaultValue"></param>
		///<param name="currentUser">True for current user, false for local machine</param>
		///<returns>retrieved int or default</returns>
		public static int GetIntegerSetting(string partnerName, string applicationName, string appSubKeyName, string keyName, int defaultValue, bool currentUser)
		{
			if (keyName == null)
				throw (new ArgumentNullException("keyName"));

			int returnValue = defaultValue;
			try
			{
				using (RegistryKey subKey = OpenApplicationSubKey(partnerName, applicationName, appSubKeyName, currentUser))
				{
					if (subKey != null)
					{
						// A DWORD unboxes directly. A value stored as a string throws
						// InvalidCastException, which is logged, and defaultValue is returned.
						returnValue = (int)subKey.GetValue(keyName, defaultValue);
					}
				}
			}
			catch (InvalidCastException e)
			{
				ClientStation.Log.Error("RegistryHelper.GetIntegerSetting() failed", e);
			}
			catch (SecurityException e)
			{
				ClientStation.Log.Error("RegistryHelper.GetIntegerSetting() failed", e);
			}

			return (returnValue);
		}

		/// <summary>
		/// Gets a int value from the given key and subkey
		/// </summary>
		/// <param name="subKey"></param>
		/// <param name="keyName"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static int GetIntegerSetting(RegistryKey subKey, string keyName, int defaultValue)
		{
			if (keyName == null)
				throw (new ArgumentNullException("keyName"));

			// Unlike the path-based overload, Convert accepts a numeric string such as "12". A
			// non-numeric string throws FormatException to the caller.
			int returnValue = Convert.ToInt32(subKey.GetValue(keyName, defaultValue));
			return (returnValue);
		}

		///<summary>
		/// Sets a int value from the a given valueName to a given key key and 
		///</summary>
		///<param name="partnerName"></param>
		///<param name="applicationName"></param>
		///<param name="appSubKeyName"></param>
		///<param name="keyName"></param>
		///<param name="data"></param>
		public static void SetIntegerSetting(string partnerName, string applicationName, string appSubKeyName, string keyName, int data)
		{
			SetIntegerSetting(partnerName, applicationName, appSubKeyName, keyName, data, true);
		}

		///<summary>
		/// Sets a int value from the a given valueName to a given key key and 
		///</summary>
		///<param name="partnerName"></param>
		///<param name="applicationName"></param>
		///<param name="appSubKeyName"></param>
		///<param name="keyName"></param>
		///<param name="data"></param>
		///<param name="currentUser">True for current user, False for local machine</param>
		public static void SetIntegerSetting(string partnerName, string applicationName, string appSubKeyName, string keyName, int data, bool currentUser)
		{
			if (keyName == null)
				throw (new ArgumentNullException("keyName"));

			using (RegistryKey subKey = CreateApplicationSubKey(partnerName, applicationName, appSubKeyName, currentUser))
			{
				subKey.SetValue(keyName, data);
			}
		}

		/// <summary>
		/// Sets a int value from the a given valueName to a given key key and 
		/// </summary>
		/// <param name="subKey"></param>
		/// <param name="keyName"></param>
		/// <param name="data"></param>
		public static void SetIntegerSetting(RegistryKey subKey, string keyName, int data)
		{
			if (keyName == null)
				throw (new ArgumentNullException("keyName"));

			subKey.SetValue(keyName, data);
		}


		///<summary>
		/// Gets a bool value from the given key and subkey
		///</summary>
		///<param name="partnerName"></param>
		///<param name="applicationName"></param>
		///<param name="appSubKeyName"></param>
		///<param name="keyName"></param>
		///<param name="defaultValue">default value</param>
		///<returns></returns>
		public static bool GetBooleanSetting(string partnerName, string applicationName, string appSubKeyName, string keyName, bool defaultValue)
		{
			return (GetBooleanSetting(partnerName, applicationName, appSubKeyName, keyName, defaultValue, true));
		}

		///<summary>
		/// Gets a bool value from the given key and subkey
		///</summary>
		///<param name="partnerName"></param>
		///<param name="applicationName"></param>
		///<param name="appSubKeyName"></param>
		///<param name="keyName"></param>
		///<param name="defaultValue">default value</param>
		///<param name="currentUser">True for current user, false for local machine</param>
		///<returns></returns>
		public static bool GetBooleanSetting(string partnerName, string applicationName, string appSubKeyName, string keyName, bool defaultValue, bool currentUser)
		{
			if (keyName == null)
				throw (new ArgumentNullException("keyName"));

			// Has to be updated by getValue
			bool returnValue = defaultValue;
			try
			{
				using (RegistryKey subKey = OpenApplicationSubKey(partnerName, applicationName, appSubKeyName, currentUser))
				{
					if (subKey != null)
					{
						// SetBooleanSetting stores a bool through SetValue, which writes it as the
						// string "True" or "False". Convert.ToBoolean parses that, and a DWORD
						// converts as nonzero = true.
						object value = subKey.GetValue(keyName, defaultValue);
						returnValue = Convert.ToBoolean(value);
					}
				}
			}
			catch (FormatException e)
			{
				ClientStation.Log.Error("RegistryHelper.GetBooleanSetting() failed", e);
			}
			catch (SecurityException e)
			{
				ClientStation.Log.Error("RegistryHelper.GetBooleanSetting() failed", e);
			}

			return (returnValue);
		}

		/// <summary>
		/// Gets a bool value from the given key and subkey
		/// </summary>
		/// <param name="subKey"></param>
		/// <param name="keyName"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static bool GetBooleanSetting(RegistryKey subKey, string keyName, bool defaultValue)
		{
			if (keyName == null)
				throw (new ArgumentNullException("keyName"));

			// This has the same conversion as the path-based overload, but without catching
			// anything, so a bad string throws FormatException.
			return Convert.ToBoolean(subKey.GetValue(keyName, defaultValue));
		}

		///<summary>
		/// Sets a bool value from the a given valueName to a given key key and 
		///</summary>
		///<param name="partnerName"></param>
		///<param name="applicationName"></param>
		///<param name="appSubKeyName"></param>
		///<param name="keyName"></param>
		///<param name="data"></param>
		public static void SetBooleanSetting(string partnerName, string applicationName, string appSubKeyName, string keyName, bool data)
		{
			SetBooleanSetting(partnerName, applicationName, appSubKeyName, keyName, data, true);
		}

		///<summary>
		/// Sets a bool value from the a given valueName to a given key key and 
		///</summary>
		///<param name="partnerName"></param>
		///<param name="applicationName"></param>
		///<param name="appSubKeyName"></param>
		///<param name="keyName"></param>
		///<param name="data"></param>
		///<param name="currentUser">True for current user, False for local machine</param>
		public static void SetBooleanSetting(string partnerName, string applicationName, string appSubKeyName, string keyName, bool data, bool currentUser)
		{
			if (keyName == null)
				throw (new ArgumentNullException("keyName"));

			using (RegistryKey subKey = CreateApplicationSubKey(partnerName, applicationName, appSubKeyName, currentUser))
			{
				// A bool is written as the text "True" or "False", not as a DWORD.
				subKey.SetValue(keyName, data);
			}
		}

		/// <summary>
		/// Sets a bool value from the a given valueName to a given key key and 
		/// </summary>
		/// <param name="subKey"></param>
		/// <param name="keyName"></param>
		/// <param name="data"></param>
		public static void SetBooleanSetting(RegistryKey subKey, string keyName, bool data)
		{
			if (keyName == null)
				throw (new ArgumentNullException("keyName"));

			subKey.SetValue(keyName, data);
		}

		///<summary>
		/// Deletes a registry value given the partnerName and applicationName, appSubKeyName and valueName and currentUser
		///</summary>
		///<param name="partnerName"></param>
		///<param name="applicationName"></param>
		///<param name="appSubKeyName"></param>
		///<param name="valueName"></param>
		///<param name="currentUser">if true, find the registry key in the CurrentUser, otherwise, LocalMachine</param>
		public static void DeleteValue(string partnerName, string applicationName, string appSubKeyName, string valueName, bool currentUser)
		{
			if (valueName == null)
				throw (new ArgumentNullException("valueName"));

			try
			{
				// The key must be opened writable here, or DeleteValue would throw
				// UnauthorizedAccessException.
				using (RegistryKey subKey = OpenApplicationSubKey(partnerName, applicationName, appSubKeyName, currentUser, true))
				{
					if (subKey != null)
					{
						// The false argument makes a missing value a no-op instead of an
						// ArgumentException.
						subKey.DeleteValue(valueName, false);
					}
				}
			}
			catch (SecurityException e)
			{
				ClientStation.Log.Error("RegistryHelper.DeleteValue() failed", e);
			}
		}

		/// <summary>
		/// Deletes a registry value given the partnerName and applicationName, appSubKeyName and valueName and currentUser
		/// </summary>
		/// <param name="subKey"></param>
		/// <param name="valueName"></param>
		public static void DeleteValue(RegistryKey subKey, string valueName)
		{
			if (valueName == null)
				throw (new ArgumentNullException("valueName"));

			try
			{
				subKey.DeleteValue(valueName, false);
			}
			catch (SecurityException e)
			{
				ClientStation.Log.Error("RegistryHelper.DeleteValue() failed", e);
			}
		}
		#endregion

		#region Private Methods

		///<summary>
		/// Opens the given application subkey relative to the company key in the current user
		///</summary>
		///<param name="partnerName"></param>
		///<param name="applicationName"></param>
		///<param name="appSubKeyName"></param>
		///<param name="currentUser"></param>
		///<returns></returns>
		private static RegistryKey OpenApplicationSubKey(string partnerName, string applicationName, string appSubKeyName, bool currentUser)
		{
			return (OpenApplicationSubKey(partnerName, applicationName, appSubKeyName, currentUser, false));
		}

		///<summary>
		/// Opens the given application subkey relative to the company key in the current user
		///</summary>
		///<param name="partnerName"></param>
		///<param name="applicationName"></param>
		///<param name="appSubKeyName"></param>
		///<param name="currentUser"></param>
		///<param name="writable"></param>
		///<returns>retrieved subkey or null</returns>
		private static RegistryKey OpenApplicationSubKey(string partnerName, string applicationName, string appSubKeyName, bool currentUser, bool writable)
		{
			if (partnerName == null)
				throw (new ArgumentNullException("partnerName"));
			if (applicationName == null)
				throw (new ArgumentNullException("applicationName"));
			if (appSubKeyName == null)
				throw (new ArgumentNullException("appSubKeyName"));

			RegistryKey appSubKey = null;

			// Only the machine path varies with process bitness; the per-user path is always
			// Software.
			using (RegistryKey mainKey = (currentUser) ? Registry.CurrentUser.OpenSubKey(CurrentUserMainKey) : Registry.LocalMachine.OpenSubKey(LocalMachineMainKey))
			{
				if (mainKey != null)
				{
					using (RegistryKey partnerKey = mainKey.OpenSubKey(partnerName))
					{
						if (partnerKey != null)
						{
							using (RegistryKey appKey = partnerKey.OpenSubKey(applicationName))
							{
								if (appKey != null)
								{
									// Only the last key is opened writable; the parent keys are
									// read-only handles, disposed before return. The caller owns
									// and must dispose the returned key.
									appSubKey = appKey.OpenSubKey(appSubKeyName, writable);
								}
							}
						}
					}
				}
			}
			// A missing key at any level ends here as null and is logged at Info, so callers treat
			// it as "no setting", not as an error.
			if (appSubKey == null)
			{
				string root = (currentUser) ? "HKCU" : "HKLM";
				ClientStation.Log.Info($"RegistryHelper.OpenApplicationSubKey - Registry key not found: {root}\\Software\\{partnerName}\\{applicationName}\\{appSubKeyName}");
			}

			return appSubKey;
		}

		/// <summary>
		/// Creates a new registry key given the partner key, the application key, and a sub key, as well as if they are implied as Current User or Local Machine
		/// </summary>
		/// <param name="partnerName">The name of the partner key</param>
		/// <param name="applicationName">The name of the application key</param>
		/// <param name="appSubKeyName">The name of the application sub key</param>
		/// <param name="currentUser">True if the reg settings are for the Current User</param>
		/// <returns>The registry key</returns>
		private static RegistryKey CreateApplicationSubKey(string partnerName, string applicationName, string appSubKeyName, bool currentUser)
		{
			if (partnerName == null)
				throw (new ArgumentNullException("partnerName"));
			if (applicationName == null)
				throw (new ArgumentNullException("applicationName"));
			if (appSubKeyName == null)
				throw (new ArgumentNullException("appSubKeyName"));

			// mainKey is opened writable because CreateSubKey needs write access on its parent.
			// Each CreateSubKey opens the key if it already exists and creates it otherwise.
			using (RegistryKey mainKey = (currentUser) ? Registry.CurrentUser.OpenSubKey(CurrentUserMainKey, true) : Registry.LocalMachine.OpenSubKey(LocalMachineMainKey, true))
			using (RegistryKey partnerKey = mainKey.CreateSubKey(partnerName))
			using (RegistryKey appKey = partnerKey.CreateSubKey(applicationName))
				return appKey.CreateSubKey(appSubKeyName);
		}

		#endregion


		#region Additional Public Methods

		public string[] EnumSubKeys(string appSubKeyName)
		{
			string[] returnValue = null;

			// This always uses the current user hive. A missing key gives an empty array, never
			// null.
			using (RegistryKey sk = OpenApplicationSubKey(_companyKey, _applicationKey, appSubKeyName, true))
			{
				if (sk != null)
				{
					returnValue = sk.GetSubKeyNames();
				}
				else
				{
					returnValue = new string[0];
				}
			}

			return returnValue;
		}

		/// <summary>
		/// The caller must dispose the returned key, which may be null if any level is missing.
		/// </summary>
		public RegistryKey OpenApplicationUserSubKey(string appSubKeyName)
		{
			return OpenApplicationSubKey(_companyKey, _applicationKey, appSubKeyName, true);
		}

		/// <summary>
		/// This creates any missing levels under the current user hive. The returned key is
		/// writable and must be disposed by the caller.
		/// </summary>
		public RegistryKey CreateApplicationUserSubKey(string appSubKeyName)
		{
			return CreateApplicationSubKey(_companyKey, _applicationKey, appSubKeyName, true);
		}

		#endregion

		/// <summary>
		/// get the password from Registery
		/// </summary>
		/// <returns>the password</returns>
		public string GetPasswordSetting(string key, string newValueName, string oldValueName)
		{
			string retValue = null;
			// UseStrongEncryption is always true here, so the encrypted value is always tried
			// first.
			if (UseStrongEncryption)
			{
				retValue = Security.Decrypt(GetStringSetting(key, newValueName));
			}

			// Null from a failed decrypt and empty from a missing value both fall through to the
			// scrambled value. The returned password is not rewritten in encrypted form here.
			if (String.IsNullOrEmpty(retValue))
			{
				// Check for old scrambled values and convert to new encrypted values.
				retValue = Security.Unscramble(GetStringSetting(key, oldValueName));
			}
			return retValue;
		}

		/// <summary>
		/// get the password from Registery
		/// </summary>
		/// <returns>the password</returns>
		public static string GetPasswordSetting(RegistryKey subKey, string newValueName, string oldValueName)
		{
			string retValue = null;
			if (UseStrongEncryption)
			{
				retValue = Security.Decrypt(GetStringSetting(subKey, newValueName, string.Empty));
			}

			// Same fallback as the instance overload. A missing value is read as string.Empty, so
			// Decrypt returns empty and the scrambled value is tried.
			if (String.IsNullOrEmpty(retValue))
			{
				// Check for old scrambled values and convert to new encrypted values.
				retValue = Security.Unscramble(GetStringSetting(subKey, oldValueName, string.Empty));
			}
			return retValue;
		}

		/// <summary>
		/// save the password in Registery
		/// </summary>
		public void SetPassWordSetting(string password, string key, string newValueName, string oldValueName)
		{
			// The scrambled value is deleted before the encrypted one is written, so a later read
			// cannot pick up a stale scrambled password once the new value exists.
			if (UseStrongEncryption)
			{
				// Make sure old scrambled value is removed first.
				DeleteValue(key, oldValueName);

				// Encrypt returns string.Empty for an empty password. An empty stored value reads
				// back as empty and triggers the scrambled fallback, which finds nothing after the
				// delete.
				SetStringSetting(key, newValueName, Security.Encrypt(password));
			}
			else
			{
				// Scramble never returns null, so SetStringSetting's null check on text cannot
				// fire here.
				SetStringSetting(key, oldValueName, Security.Scramble(password));
			}
		}

		/// <summary>
		/// save the password in Registery
		/// </summary>
		public static void SetPassWordSetting(RegistryKey subKey, string password, string newValueName, string oldValueName)
		{
			if (UseStrongEncryption)
			{
				// Make sure old scrambled value is removed first.
				DeleteValue(subKey, oldValueName);

				// Encrypt returns null for a null password, and SetStringSetting then throws
				// ArgumentNullException after the old value has already been deleted.
				SetStringSetting(subKey, newValueName, Security.Encrypt(password));
			}
			else
			{
				SetStringSetting(subKey, oldValueName, Security.Scramble(password));
			}
		}

		private static string LocalMachineMainKey
		{
			get
			{
				// A 64-bit process is pointed at Wow6432Node so it reads and writes the same
				// machine settings that a 32-bit process sees under Software.
				if (Util.Is64BitProcess)
				{
					return LocalMachineMainKey64;
				}
				else
				{
					return LocalMachineMainKey32;
				}

			}
		}

		/// <summary>
		/// Represents the basic crypting methods 
		/// </summary>
		private class Security
		{
			internal static string Encrypt(string plain)
			{
				if (plain == null)
				{
					return null;
				}

				if (plain.Length == 0)
				{
					return string.Empty;
				}

				// This returns a Base 64 Protected Data encryption string
				byte[] plainArray = Encoding.Unicode.GetBytes(plain);
				// The same fixed entropy must be passed to Unprotect in DecryptSecure; if either
				// side changes, every stored password stops decrypting and readers fall back to
				// the scrambled value.
				byte[] sKriteArray = Encoding.Unicode.GetBytes(Shh.sEKriT);
				// CurrentUser scope means only the same Windows user can decrypt the value, so a
				// password written under one account reads back as null under another.
				byte[] secureArray = ProtectedData.Protect(plainArray, sKriteArray, DataProtectionScope.CurrentUser);
				string secureString = Convert.ToBase64String(secureArray);
				return secureString;
			}
			
			internal static string Decrypt(string encrypted)
			{
				string plain = Unsecure(DecryptSecure(encrypted));
				return plain;
			}

			internal static SecureString DecryptSecure(string encrypted)
			{
				// This will take the output of the Encrypt method and return a SecureString
				// From a Base 64 string that's encrypted with Protected Data
				if (encrypted == null)
				{
					return null;
				}

				// An empty input gives an empty SecureString, which Unsecure turns into an empty
				// string, so the caller still tries the scrambled value.
				SecureString plainSecure = new SecureString();
				if (encrypted.Length == 0)
				{                
					return plainSecure;
				}

				// Any failure, such as bad Base64, a different user or changed entropy, yields
				// null instead of throwing, so GetPasswordSetting can fall back to the scrambled
				// value.
				try
				{                
					byte[] secureArray = Convert.FromBase64String(encrypted);
					byte[] sKriteArray = Encoding.Unicode.GetBytes(Shh.sEKriT);
					byte[] plainArray = ProtectedData.Unprotect(secureArray, sKriteArray, DataProtectionScope.CurrentUser);
					foreach (char c in Encoding.Unicode.GetChars(plainArray))
					{
						plainSecure.AppendChar(c);
					}

					return plainSecure;
				}
				catch
				{
					return null;
				}
			}

			/// <summary>
			/// Returns the input string "scrambled"
			/// </summary>
			/// <param name="input">
			/// string to scramble
			/// </param>
			/// <returns>
			/// scrambled string
			/// </returns>
			/// <remarks>
			/// note that scrambling removes the potential for embedded nulls.
			/// </remarks>
			internal static string Scramble(string input)
			{
				// Null and empty both give "", so callers never get null from scrambling.
				if (string.IsNullOrEmpty(input))
				{
					return "";
				}

				StringBuilder sb = new StringBuilder(input.Length);
				// Starting at int.MaxValue forces the first character to reset keyIndex, so no
				// separate first pass is needed.
				int keyIndex = int.MaxValue;
				// keyModulo is the last valid index, so keyIndex wraps after reading the final key
				// character, not past it.
				int keyModulo = Shh.sEKriT.Length - 1;
				foreach (char n in input)
				{
					if (keyIndex > keyModulo)
					{
						// The cycle restarts at index 2, never 0 or 1, so the first two key
						// characters are never used as offsets. Unscramble must use the same start
						// and wrap to stay its exact inverse.
						keyIndex = 2;
					}

					// Each character is shifted up by its key character's distance from '0'. The
					// sum is cast back to char, so a very high char can wrap past char.MaxValue.
					// Unscramble subtracts the same offset, and the wrap cancels out.
					sb.Append((char)(n + (Shh.sEKriT[keyIndex++] - '0')));
				}

				return sb.ToString();
			}

			/// <summary>
			/// The opposite of Scramble method, this unscrambles the scrambled string
			/// </summary>
			internal static string Unscramble(string input)
			{
				if (string.IsNullOrEmpty(input))
				{
					return "";
				}

				StringBuilder sb = new StringBuilder(input.Length);
				int keyIndex = int.MaxValue;
				int keyModulo = Shh.sEKriT.Length - 1;
				foreach (char n in input)
				{
					if (keyIndex > keyModulo)
					{
						keyIndex = 2;
					}

					// This mirrors Scramble with subtraction. The same key position must be used
					// for each character index, so the output has the same length as the input.
					sb.Append((char)(n - (Shh.sEKriT[keyIndex++] - '0')));
				}

				return sb.ToString();
			}

			/// <summary>
			/// Converts the secure string value into it's regular, "unsecure" format
			/// </summary>
			/// <param name="secure">
			/// the secure value to convert to "unsecure"
			/// </param>
			/// <returns>
			/// The "unsecure" equivlalent of the parameter, or NULL if the input was NULL
			/// </returns>
			public static string Unsecure(SecureString secure)
			{
				if (secure == null)
				{
					return null;
				}

				// An empty SecureString returns early without allocating a BSTR.
				if (secure.Length == 0)
				{
					return string.Empty;
				}

				IntPtr data = IntPtr.Zero;
				try
				{
					data = Marshal.SecureStringToBSTR(secure);
					string plain = Marshal.PtrToStringUni(data);
					return plain;
				}
				finally
				{
					// This runs even when PtrToStringUni throws, so the unmanaged copy of the
					// secret is zeroed and freed. ZeroFreeBSTR accepts IntPtr.Zero when
					// SecureStringToBSTR never ran.
					Marshal.ZeroFreeBSTR(data);
				}
			}

			private sealed class Shh
			{
				internal static string sEKriT
				{
					get { return "3.14159265358979323846264338327953141592653589793238462643383279531415926535897932384626433832795"; }
				}
			}
		}

		#region Constants

		private const string CurrentUserMainKey = @"Software";
		private const string LocalMachineMainKey32 = @"Software";
		/// <summary>
		/// The 32-bit and 64-bit machine paths differ only for a 64-bit process; see
		/// LocalMachineMainKey.
		/// </summary>
		private const string LocalMachineMainKey64 = @"Software\Wow6432Node";

		public static bool UseStrongEncryption
		{
			// This is fixed at true, so the scrambled branches only read legacy values and the
			// else branches in SetPassWordSetting never run.
			get { return true; }
		}

		#endregion

		#region Member Variables

		private string _companyKey;
		private string _applicationKey;
		private bool _currentUser;

		#endregion
	}
}
