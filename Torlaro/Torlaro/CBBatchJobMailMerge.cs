/*
 * Runs a mail merge as a batch job and sends the output either as email or to a file. Callers set
 * the properties first, because Prepare reads the template, result set id and mail merge id when
 * it builds the MailMergeCore. SetState calls Prepare itself if no merger exists yet. Prepare
 * links the merger back to this job before the base preparation runs. DoWork then hands the stored
 * email fields to the merger, or passes it the file path, depending on MergeDestination.
 */
using System;
using Mesa;
using System.Runtime.CompilerServices;
using MesaUtilities;
using Torlaro;

namespace Torlaro
{
public class CBBatchJobMailMerge : CBBatchJob
{
	
	#region declarations	

		private Guid			_resultSetId = Guid.Empty;
		private MergeDestination _mergeDestination = MergeDestination.Email;
		/// <summary>
		/// Starts at -1 and is passed to MailMergeCore unchanged if never set.
		/// </summary>
		private int _mailMergeId = -1;
		private MergeTemplateInfo _template = null;
		private string			_filePath = string.Empty;
		/// <summary>
		/// Only used when _template is null; stays -1 if neither template source is set.
		/// </summary>
		private int _templateId = -1;
		private string			_emailSubject;
		private string			_emailSenderName;
		private string			_emailDisplayNameFieldID = string.Empty;
        private string          _emailAddressFieldID = string.Empty;
        private string          _senderEmailAddress;
		private MailMergeCore		_merger;
		private CBMail _mailSender;
	#endregion

		#region properties.
		public Guid ResultSetId
		{ get{ return _resultSetId;}
			set{_resultSetId = value;}
		}

		public MergeDestination MergeDestination
		{ get{ return _mergeDestination;}
			set{_mergeDestination = value;}
		}

		public int MailMergeId
		{ get{ return _mailMergeId;}
			set{_mailMergeId = value;}
		}

		public MergeTemplateInfo Template
		{
			get { return _template; }
			set { _template = value; }
		}

		public string FilePath
		{ get{ return _filePath;}
			set{_filePath = value;}
		}

		public int TemplateId
		{ get{ return _templateId;}
			set{_templateId = value;}
		}

		public string EmailSubject
		{ get{ return _emailSubject;}
			set{_emailSubject = value;}
		}

		public string EmailSender
		{ get{ return _emailSenderName;}
			set{_emailSenderName = value;}
		}

        public string SenderEmailAddress
        {
            get { return _senderEmailAddress; }
            set { _senderEmailAddress = value; }
        }

        public string EmailDisplayNameFieldID
        {
            get { return _emailDisplayNameFieldID; }
            set { _emailDisplayNameFieldID = value; }
        }

        public string EmailAddressFieldID
        {
            get { return _emailAddressFieldID; }
            set { _emailAddressFieldID = value; }
        }
		#endregion

	#region constructors

        public CBBatchJobMailMerge(BatchJobEventHandler batchJobEventHandler, Guid id, string description)
            : base(batchJobEventHandler, id, description, BatchJobType.MailMerge)
	{
	}

	#endregion
	
	#region methods

	internal override void SetState(Guid mesaUserId, BatchJobState batchJobState)
	{
		// SetState can arrive before Prepare has run, so the merger is built here first; otherwise
		// the CheckForCancel call below would hit a null _merger.
		if(_merger == null)
			Prepare();

		base.SetState(mesaUserId, batchJobState);
		_merger.CheckForCancel();
	}

	internal override void Prepare()
	{
		// A template object takes precedence over _templateId, so setting Template makes
		// TemplateId irrelevant.
		if(this._template != null)
            _merger = new MailMergeCore(_template, _resultSetId, _mailMergeId, ServerData, LoggedInUser);
		else
            _merger = new MailMergeCore(_templateId, _resultSetId, _mailMergeId, ServerData, LoggedInUser);
			
		// The merger gets a reference back to this job before base.Prepare runs.
		_merger.BatchJob = this;
		base.Prepare();
	}

	override protected  void DoWork()
	{
		
		try
		{
			// Only Email and File are handled; any other destination value ends the job without
			// merging.
			switch (_mergeDestination)
			{
				case MergeDestination.Email:
					_merger.EmailSender = this._emailSenderName;
                    _merger.SenderEmailAddress = this._senderEmailAddress;
					_merger.EmailDisplayNameFieldID = this._emailDisplayNameFieldID;
					_merger.EmailAddressFieldID = this._emailAddressFieldID;
					_merger.EmailSubject = this._emailSubject;
					
					
					// Mail settings are fetched again on each run from the server configuration,
					// and Bulk is set on that instance before it goes to the merger.
					_mailSender = this.ServerData.serverConfigurationConfig.GetMailSettings();
					_mailSender.Bulk = true;

					_merger.MergeToEmail(_mailSender);
					break;
				case MergeDestination.File:
					_merger.MergeToFile(this._filePath);
					break;

			}
		}
		catch (Exception ex)
		{
			// Errors are logged here and rethrown to the batch runner.
			CustomExceptionHandler.HandleException(ex, true);
		}

	}
	
	
	#endregion
}
}
