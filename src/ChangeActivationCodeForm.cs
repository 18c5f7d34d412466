/*
 * Holds an encryption password together with its mode in an object whose fields are set only by
 * the constructor. A separate event-args class carries a password to event handlers.
 */
using System;
using Gardalor.Cryptography;
#pragma warning disable 1591   // Скрывает предупреждения библиотеки "отсутствие XML-комментариев для видимых внешне типов и их элементов"

public class EncryptionCredentials
{
	readonly string _password;
	readonly EncryptionMode _mode;

	public EncryptionCredentials(string password, EncryptionMode mode)
	{
		this._password = password;
		this._mode = mode;
	}


	/// <summary>
	/// Each access builds a new instance with an empty password and mode None. Two reads give equal
	/// contents but different objects.
	/// </summary>
	public static EncryptionCredentials Empty
	{
		get { return new EncryptionCredentials(string.Empty, EncryptionMode.None); }
	}


	public string Password
	{
		get { return _password; }
	}

	public EncryptionMode Mode
	{
		get { return _mode; }
	}
}


/// <summary>
/// Аргументы события, передающие пароль
/// </summary>
public class PasswordEventArgs : EventArgs
{
	/// <summary>
	/// Пароль
	/// </summary>
	public string Password { get; set; }
}
