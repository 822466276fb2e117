/*
 * Turns dye products and slot dye colors into visible clothing colors on employee entities. As a
 * product template extender, it reads a dye color from the JSON of templates in the Dye category.
 * On initialization it builds a lookup from each DyeColor to a Unity Color and subscribes to
 * employee-change and unequip messages. Those handlers, and callers such as the equip commands,
 * all lead to UpdateEmployeeClothingColor, which finds the clothing template behind the equipment
 * and dyes or undyes that clothing type on the employee's DyeingModule. AssignDyeToSlot is the
 * entry point for applying a dye and asks for confirmation before overwriting an existing color.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using Newtonsoft.Json.Linq;

using GalsaNia.Core.Messages;

using GalsaNia.Assets.Scripts.Actors;

using GalsaNia.Quatatia.Modules.Items.Dye.Commands;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Modules.Dyeing;
using GalsaNia.Quatatia.Services;


namespace GalsaNia.Quatatia.Modules.Items.Dye
{
	public class DyeManager : Core.Application.InitializableService, IDyeManager, IProductTemplateExtender
	{
		public DyeManager(IMessageBus bus, IProductManager manager, IEmployeeManager employeeManager, IProductManager productManager)
			: base(bus)
		{
			manager.RegisterProductInfoHandler(this);


			_employeeManager = employeeManager;
			_productManager = productManager;
		}
		private IEmployeeManager _employeeManager;
		private IProductManager _productManager;

		/// <summary>
		/// Filled once by InitDyeColors; GetColor falls back to magenta for any DyeColor missing
		/// here.
		/// </summary>
		private Dictionary<DyeColor, Color> _colors = new Dictionary<DyeColor, Color>();

		protected override void DeInitializeSelf()
		{
		}

		protected override void InitializeSelf()
		{
			InitDyeColors();

			AddSubscribtionForCleanup(_bus.Subscribe<EmployeesChangedMessage>(OnEmployeesChanged));
			AddSubscribtionForCleanup(_bus.Subscribe<EquipmentUnEquippedMessage>(OnEquipmentUnEquipped));

			IsInitializedSelf = true;
		}

		private void InitDyeColors()
		{
			// If ActorFactory.DyeColors lists the same DyeColor twice, the first entry wins and
			// later ones are skipped, so Add never throws on a duplicate key.
			foreach (var dyeInfo in ActorFactory.DyeColors)
			{
				if (!_colors.ContainsKey(dyeInfo.DyeColor))
				{
					_colors.Add(dyeInfo.DyeColor, dyeInfo.Color);
				}
			}
		}


		/// <summary>
		/// Reapplies every slot's stored color for each changed employee; null or empty slots are
		/// skipped inside UpdateEmployeeSlotColor.
		/// </summary>
		private void OnEmployeesChanged(EmployeesChangedMessage msg)
		{
			foreach(var employee in msg.Employees)
			{
				foreach(var slot in employee.Inventory.Slots)
				{
					//update clothing color for this employe
					UpdateEmployeeSlotColor(employee, slot);
				}
			}
		}

		public void OnEquipmentUnEquipped(EquipmentUnEquippedMessage msg)
		{
			// Pairs the removed equipment with the slot's current DyeColor: RemoveFromSlotCommand
			// sets that to None before publishing, so the removed clothing type is undyed.
			UpdateEmployeeClothingColor(msg.Employee, msg.Equipment, msg.Slot.DyeColor);
		}

		/// <summary>
		/// Null categories count as not dye, so templates without categories get no dye extension.
		/// </summary>
		private bool _ValidateCategories(IEnumerable<ProductCategory> categories)
		{
			return categories != null && categories.Contains(ProductCategory.Dye);
		}

		public IProductTemplateExtension GetExtensionData(IProductTemplate template, JToken data)
		{
			if (_ValidateCategories(template.Categories))
			{
				// Expects a "dyeing" object with a "color" string that converts to a DyeColor;
				// ProductTemplate on the result is left unset here.
				var dyeData = data["dyeing"];
				var result = new VODyeTemplate
				{
					Color = EnumConverter<DyeColor>.Convert(dyeData["color"].ToString(), true)
				};
				return result;
			}
			// Templates outside the Dye category get no extension from this manager.
			return null;
		}

		public IUserProductExtension GetExtensionData(IUserProduct product, JToken data)
		{
			return null;
		}

		public void ProductAmountChanged(VOUserProduct product, int oldCount, int newCount)
		{
		}

		public void AssignDyeToSlot(IEmployeeInventorySlot slot, IDyeTemplate dye, IEmployee employee)
		{
			// Locked slots and slots without equipment are ignored without any message.
			if (slot.Locked == true)
			{
				return;
			}

			if (slot.Equipment == null)
			{
				return;
			}


			// When the slot is already dyed, a popup is shown first, and the DyeSlotCommand runs
			// only if the yes button's callback fires.
			if (slot.DyeColor != DyeColor.None)
			{
				var bus = Core.Service.ServiceLocator.Instance.GetService<IMessageBus>();
				bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Loca.Get("equipment_already_colored_content"), Loca.Get("equipment_already_colored_title"),
					"",
					new NotificationButton[] { new NotificationButton(Loca.Get("alert_button_yes"), (not) =>
					{
						var command = new DyeSlotCommand(this, employee, slot, dye);
						command.Execute();
					}) }));
			}
			else
			{
				// An undyed slot is dyed at once, without confirmation.
				var command = new DyeSlotCommand(this, employee, slot, dye);
				command.Execute();
			}

		}

		public void UpdateEmployeeSlotColor(IEmployee employee, IEmployeeInventorySlot slot)
		{
			if (slot == null)
			{
				return;
			}

			if (slot.Equipment == null)
			{
				return;
			}

			IEquipment equipment = slot.Equipment;
			DyeColor color = slot.DyeColor;
			UpdateEmployeeClothingColor(employee, equipment, color);
		}

		/// <summary>
		/// Acts only when the product template carries an equipment extension that itself carries a
		/// clothing extension; other equipment is left untouched. The clothing type from that data
		/// picks which part of the employee's DyeingModule is dyed or undyed.
		/// </summary>
		private void UpdateEmployeeClothingColor(IEmployee employee, IEquipment equipment, DyeColor color)
		{
			//update clothing color for this employe
			if (equipment.Template.ProductTemplate.HasExtensionData<IEquipmentTemplate>() &&
				equipment.Template.ProductTemplate.GetExtensionData<IEquipmentTemplate>().HasExtensionData<Equipment.Clothing.IClothingTemplate>())
			{
				var data = equipment.Template.ProductTemplate.GetExtensionData<IEquipmentTemplate>().GetExtensionData<Equipment.Clothing.IClothingTemplate>();
				var entity = _employeeManager.GetEmployeeEntity(employee);
				// DyeColor.None means undye; any other value is first mapped to a Color through
				// GetColor.
				if ((color != DyeColor.None))
				{
					entity.GetModule<DyeingModule>().Dye(data.ClothingType, GetColor(color));
				}
				else
				{
					entity.GetModule<DyeingModule>().UnDye(data.ClothingType);
				}
			}
		}

		public Color GetColor(DyeColor dyeColor)
		{
			if (_colors.ContainsKey(dyeColor))
			{
				return _colors[dyeColor];
			}

			// Returned for any DyeColor absent from the lookup, such as one not listed in
			// ActorFactory.DyeColors.
			return Color.magenta;
		}
	}
}
