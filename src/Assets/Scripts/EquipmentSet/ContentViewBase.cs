/*
 * Base for set content pages, with initialize, refresh and texture hooks that do nothing unless
 * overridden.
 */
namespace EquipmentSet
{
	public abstract class ContentViewBase : ViewBase
	{
		protected ContentViewBase() { }

		public virtual void Initialize(SetDataModel setData) { }
		public virtual void Refresh(SetDataModel setData) { }
		public virtual void RefreshTextures() { }
	}
}
