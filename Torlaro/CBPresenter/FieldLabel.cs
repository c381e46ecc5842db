using Mesa;

namespace CBPresenter
{
	/// <summary>
	/// A label bound to a schema field by its field id ("objectType:itemType[,...]"): setting the
	/// id shows the field's label from the schema.
	/// </summary>
	public class FieldLabel : CBLabel
	{
		protected string _fieldId;
		protected int _objectType = -1;
		protected int _itemType = -1;

		public virtual string FieldId
		{
			get { return _fieldId; }
			set
			{
				_fieldId = value;
				int subObjectType;
				MesaSchema.Instance.ParseFieldId(value, out _objectType, out _itemType, out subObjectType);
				string label = MesaSchema.Instance.ItemLabelGet(_objectType, _itemType);
				if (!string.IsNullOrEmpty(label))
					Text = label;
			}
		}

		public int ObjectType
		{
			get { return _objectType; }
			set { _objectType = value; }
		}

		public int ItemType
		{
			get { return _itemType; }
			set { _itemType = value; }
		}
	}
}
