/*
 * Spawns flying-element animations on this panel for three kinds of events: currency gains,
 * currency spends and generic UI-to-UI flights, each arriving as a FlyingElementVO through a
 * signal. For gains and spends, the handler looks up the resources-bar icon for the VO's currency
 * in a lazily built cache and uses it as the destination or origin. Before the animation plays, it
 * dispatches FakeResourcesUpdateSignal so the bar already shows the changed amount. Generic
 * flights instead resolve their origin and destination through the UI element registry by id.
 * Every path ends in DoElementAnimation, which clones the template under this panel and hands the
 * VO to it.
 */
namespace Zenlevel.HOG.UI.Metagame
{
	using System.Collections.Generic;
	using Messaging;
	using Model;
	using Inventory.Items;
	using UnityEngine;
	using HogLog = Zenlevel.Logging.HogLog;
	using LogChannel = Logging.LogChannel;

	public class FlyingElementsPanelController : APanelScreenController
	{
		[SerializeField]
		private FlyingElementComponent template;

		/// <summary>
		/// Only read and written through the property below, which decides when to rebuild it.
		/// </summary>
		Dictionary<CurrencyType, RectTransform> _currencyToResourcesUIElement;

		Dictionary<CurrencyType, RectTransform> currencyToResourcesUIElement
		{
			get
			{
				// An empty map is rebuilt on every access, so lookups keep retrying until the
				// resources bar registers something. Once any entry exists the map is never
				// rebuilt, so a wallet whose element registers later stays missing.
				if (_currencyToResourcesUIElement == null || _currencyToResourcesUIElement.Count == 0)
				{
					_currencyToResourcesUIElement = new Dictionary<CurrencyType, RectTransform>();

					List<Wallet> wallets = ModelManager.Instance.ItemDatabase.GetAllItemsOfType<Wallet>(Inventory.ItemType.Wallet);
					for (int i = 0; i < wallets.Count; i++)
					{
						RectTransform resourceUIElement;

						// Check if there is currently a registered resource UI element
						if (ModelManager.Instance.UIElementRegistry.TryGetRectTransform(ResourcesBarPanelController.RESOURCES_BAR_UI_ELEMENT_PREFIX + wallets[i].ItemName, out resourceUIElement))
						{
							// A registered element without a ResourcesBarComponent is stored as it
							// is.
							ResourcesBarComponent resourcesBarComponent = resourceUIElement.GetComponent<ResourcesBarComponent>();
							if (resourcesBarComponent != null)
							{
								// Over-write the RectTransform with the one of the currency icon
								resourceUIElement = resourcesBarComponent.CurrencyIcon.transform as RectTransform;
							}

							// Store value so don't need to find again
							_currencyToResourcesUIElement.Add(wallets[i].CurrencyType, resourceUIElement);
						}
					}
				}

				return _currencyToResourcesUIElement;
			}
		}

		#region Listeners
		public override void AddListeners()
		{
			base.AddListeners();

			Signals.Get<AnimateCurrencyConsumeSignal>().AddListener(OnConsumeCurrency);
			Signals.Get<AnimateCurrencyAddSignal>().AddListener(OnAddCurrency);
			Signals.Get<AnimateFlyingElementSignal>().AddListener(OnAnimateElement);
		}

		public override void RemoveListeners()
		{
			base.RemoveListeners();

			Signals.Get<AnimateCurrencyConsumeSignal>().RemoveListener(OnConsumeCurrency);
			Signals.Get<AnimateCurrencyAddSignal>().RemoveListener(OnAddCurrency);
			Signals.Get<AnimateFlyingElementSignal>().RemoveListener(OnAnimateElement);
		}
		#endregion

		void OnAnimateElement(FlyingElementVO element)
		{
			// Ids are only looked up when the transform is not already set, and a failed lookup
			// leaves the field null.
			if (element.Origin == null && !string.IsNullOrEmpty(element.OriginId))
			{
				ModelManager.Instance.UIElementRegistry.TryGetRectTransform(element.OriginId, out element.Origin);
			}

			if (element.Destination == null && !string.IsNullOrEmpty(element.DestinationId))
			{
				ModelManager.Instance.UIElementRegistry.TryGetRectTransform(element.DestinationId, out element.Destination);
			}

			// Without an origin nothing is spawned, but a null destination is still passed on.
			if (element.Origin != null)
			{
				DoElementAnimation(element);
			}
		}

		void OnConsumeCurrency(FlyingElementVO elementVO)
		{
			// Item is set before the lookup, so the fallback path carries it too.
			elementVO.Item = elementVO.Currency.GetItem();
			
			RectTransform resourceUIElement;
			if (currencyToResourcesUIElement.TryGetValue(elementVO.Currency, out resourceUIElement))
			{
				elementVO.Origin = resourceUIElement;

				// Make it visible that the up-coming currency animation already reflects the new value
				if (!elementVO.IgnoreResourceAnimation)
				{
					// The amount is negated because this is a spend: an AmountDelta of 50
					// dispatches -50. The dispatch uses the delta before DoElementAnimation clamps
					// it.
					Signals.Get<FakeResourcesUpdateSignal>().Dispatch(elementVO.Currency, -elementVO.AmountDelta);
				}

				DoElementAnimation(elementVO);
			}
			else
			{
				// fallback to destination in case we can't find the origin "button"
				elementVO.Origin = elementVO.Destination;
				// The fallback path sends no fake resource update, so the bar value is not
				// pre-adjusted.
				DoElementAnimation(elementVO);

				HogLog.LogWarning(string.Format("UI Destination for currency {0} not found for ConsumeCurrencySignal! Is the resources bar active?", elementVO.Currency), LogChannel.UI);
			}
		}

		void OnAddCurrency(FlyingElementVO elementVO)
		{
			RectTransform resourceUIElement;
			if (currencyToResourcesUIElement.TryGetValue(elementVO.Currency , out resourceUIElement))
			{
				elementVO.Destination = resourceUIElement;
				// Item is only set when the bar icon is found; the fallback path leaves it as
				// supplied.
				elementVO.Item = elementVO.Currency.GetItem();

				// Make it visible that the up-coming currency animation already reflects the new value
				if (!elementVO.IgnoreResourceAnimation)
				{
					// This dispatch runs before the clamp in DoElementAnimation, so a delta of 0
					// dispatches 0 while the flight is set up with 1.
					Signals.Get<FakeResourcesUpdateSignal>().Dispatch(elementVO.Currency, elementVO.AmountDelta);
				}

				DoElementAnimation(elementVO);
			}
			else
			{
				// fallback to origin in case we can't find the destination "button"
				elementVO.Destination = elementVO.Origin;
				DoElementAnimation(elementVO);

				HogLog.LogWarning(string.Format("UI destination for currency {0} not found for ConsumeCurrencySignal!  Is the resources bar active?", elementVO.Currency), LogChannel.UI);
			}
		}

		void DoElementAnimation(FlyingElementVO element)
		{
			// A non-positive amount such as 0 or -5 becomes 1, so Setup always receives at least
			// 1.
			if (element.AmountDelta <= 0)
			{
				element.AmountDelta = 1;
			}

			// Unity UI draws the last child on top, so this keeps the flights above sibling
			// panels.
			transform.SetAsLastSibling();
			
			FlyingElementComponent fec =  Instantiate<FlyingElementComponent>(template);
			// Passing false keeps the clone's local layout relative to this panel instead of its
			// world position.
			fec.transform.SetParent(transform, false);
			fec.Setup(element);
		}
	}
}
