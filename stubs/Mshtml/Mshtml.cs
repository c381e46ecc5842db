// Stand-in for Microsoft's mshtml interop library: the document, selection, range, element and caret interfaces the HTML editor names.
namespace mshtml
{
	public struct tagPOINT
	{
		public int x;
		public int y;
	}

	public interface IHTMLElement
	{
		string tagName { get; }
		void setAttribute(string strAttributeName, object AttributeValue, int lFlags);
		object getAttribute(string strAttributeName, int lFlags);
	}

	public interface IHTMLStyleSheet
	{
		string cssText { get; set; }
	}

	public interface IHTMLStyleElement
	{
		string type { get; set; }
		IHTMLStyleSheet styleSheet { get; }
	}

	public interface IHTMLSelectionObject
	{
		string type { get; }
		object createRange();
	}

	public interface IHTMLTxtRange
	{
		string text { get; set; }
		void pasteHTML(string html);
		void collapse(bool Start);
		void select();
	}

	public interface IHTMLControlRange
	{
		int length { get; }
		IHTMLElement item(int index);
	}

	public interface IHTMLDocument2
	{
		IHTMLElement body { get; }
		IHTMLSelectionObject selection { get; }
		string readyState { get; }
		bool queryCommandEnabled(string cmdID);
		bool queryCommandState(string cmdID);
		object queryCommandValue(string cmdID);
	}

	public interface IHTMLCaret
	{
		void GetLocation(out tagPOINT pPoint, int fTranslate);
	}

	public interface IDisplayServices
	{
		void GetCaret(out IHTMLCaret ppCaret);
	}
}
