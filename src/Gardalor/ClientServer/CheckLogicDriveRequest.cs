/*
 * Sends a logical archive drive with one requested action: check it, append to the archive found
 * on it, or delete that archive. CheckLogicDriveAnswer pairs the action that was asked for with a
 * result code and, where needed, a new drive id. The request fields are public and writable, and
 * the base channel id is always Guid.Empty.
 */
using Gardalor.Config;
using System;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class CheckLogicDriveRequest : MultipleObjectsRequest
	{
		[GardalorSerializable]
		[Serializable]
		public enum CheckLogicDriveAnswerResult
		{
			Success = 0,
			UnexpectedError = 1,
			FoundForeignArchive = 2,
			FoundFolderWithArchiveFiles = 4,
			KeepAlive = 8,
			FoundDublicateDriveLetter = 9,
			DriveNotFound = 10,
			FoundDublicateDriveId = 11
		}

		[GardalorSerializable]
		[Serializable]
		public enum CheckLogicDriveRequestType
		{
			/// <summary>
			/// Проверка логического диска перед началом архивации
			/// </summary>
			CheckRequest = 0,
			/// <summary>
			/// Добавить в существующий архив
			/// </summary>
			AppendToExistingArchive = 1,
			/// <summary>
			/// Удалить существующий архив
			/// </summary>
			DeleteExistingArchive = 2
		}

		[GardalorSerializable]
		[Serializable]
		public class CheckLogicDriveAnswer
		{
			public CheckLogicDriveRequestType checkLogicDriveRequestType;
			public CheckLogicDriveAnswerResult checkLogicDriveAnswerResult;
			// Идентификатор диска, на который поменяется идентификатор диска после действия действия
			public Guid newDriveId;

			public CheckLogicDriveAnswer(CheckLogicDriveRequestType checkLogicDriveRequestType,
				CheckLogicDriveAnswerResult checkLogicDriveAnswerResult, Guid newDriveId)
			{
				this.checkLogicDriveRequestType = checkLogicDriveRequestType;
				this.checkLogicDriveAnswerResult = checkLogicDriveAnswerResult;
				this.newDriveId = newDriveId;
			}
			/// <summary>
			/// Shorthand for answers that carry no new drive id; it stores Guid.Empty in
			/// newDriveId.
			/// </summary>
			public CheckLogicDriveAnswer(CheckLogicDriveRequestType checkLogicDriveRequestType,
				CheckLogicDriveAnswerResult checkLogicDriveAnswerResult)
				: this(checkLogicDriveRequestType, checkLogicDriveAnswerResult, Guid.Empty)
			{
			}
		}

		public ArchiveDriveSettings drive;
		public CheckLogicDriveRequestType checkLogicDriveRequestType;

		public CheckLogicDriveRequest(ServerUrls serverUrls, AuthInfo authInfo,
			ArchiveDriveSettings drive, CheckLogicDriveRequestType checkLogicDriveRequestType) :
			base(serverUrls, Guid.Empty, authInfo)
		{
			this.drive = drive;
			this.checkLogicDriveRequestType = checkLogicDriveRequestType;
		}
	}
}
