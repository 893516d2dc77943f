/*
 * Pump data is read through a unit of work over the given entity context and reshaped into
 * response models: the pumps of a station with their products, pumps with prices cut to the
 * mandator's decimal setting, and one pump found by QR code and joined with its terminal, station
 * and mandator. A status check turns the login flag and any active transaction record for a card
 * acceptor and pump number into a status word. For a record with no user and a received receipt,
 * it returns the amounts and deletes the record. Delete and save failures for a pump come back as
 * a JSON object. All methods share the single unit of work made in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.logger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
	public class PumpClass
	{
		/// <summary>
		/// Created once per instance, so every repository call and every Save on this object goes
		/// through the same context.
		/// </summary>
		private UnitOfWork _unitOfWork;
		public PumpClass(MPPAEntities _context)
		{
			_unitOfWork = new UnitOfWork(_context);
		}

		/// <summary>
		/// Walks each terminal of the station and each of its pumps, building one model per pump
		/// with one product per product link. The list is sorted ascending by pump number in
		/// memory, so AsQueryable only wraps that list and any further operators run in memory, not
		/// in the database.
		/// </summary>
		public IQueryable<PumpModel> FindPumpByStationGuid(Guid stationGuid)
		{
			List<PumpModel> pumpModelList = new List<PumpModel>();
			var terminals = _unitOfWork.TerminalRepository.GetAll().Where(x => x.StationGuid == stationGuid);
			foreach (var terminal in terminals)
			{
				foreach (var pump in terminal.Pumps)
				{
					var productList = new List<ProductModel>();
					PumpModel pumpModel = new PumpModel();
					pumpModel.Guid = pump.Guid;
					pumpModel.PumpIdentifier = pump.PumpIdentifier;
					pumpModel.PumpNumber = pump.PumpNumber;
					// A pump with no terminal is reported with Guid.Empty as its terminal.
					pumpModel.TerminalGuid = pump.TerminalGuid.HasValue ? pump.TerminalGuid.Value : Guid.Empty;

					foreach (var productPumpLink in pump.ProductPumpLinks)
					{

						ProductModel product = new ProductModel();
						// A missing additional product code becomes 0. The unit price here is the
						// stored value as text, with no truncation, unlike MapToPumpModel.
						product.AdditionalProductCode = productPumpLink.Product.AdditionalProductCode.HasValue ? productPumpLink.Product.AdditionalProductCode.Value : 0;
						product.AdditionalProductText = productPumpLink.Product.AdditionalProductInfo;
						product.ProductCode = productPumpLink.Product.ProductCode;
						product.UnitMeasure = productPumpLink.Product.UnitMeasure;
						product.UnitPrice = productPumpLink.Product.UnitPrice.ToString();
						productList.Add(product);
					}

					pumpModel.Products = productList;
					pumpModelList.Add(pumpModel);
				}
			}
			var pumpModelListOrdered = pumpModelList.OrderBy(y => y.PumpNumber).AsQueryable();

			return pumpModelListOrdered;
		}
		/// <summary>
		/// The lookup runs before the try block, so an exception there reaches the caller. Only
		/// failures in Delete or Save become the JSON error result.
		/// </summary>
		public JObject DeletePump(Guid pumpGuid)
		{

			var result = _unitOfWork.PumpRepository.Find(pumpGuid);
			JObject json = new JObject();
			try
			{

				_unitOfWork.PumpRepository.Delete(result);
				_unitOfWork.Save();
				json.Add(new JProperty("success", "true"));
				json.Add(new JProperty("message", "The pump was successfully deleted"));
				json.Add(new JProperty("exception", ""));
				return json;
			}
			catch (Exception ex)
			{
				json.Add(new JProperty("success", "false"));
				json.Add(new JProperty("message", "There is an error at deleting this pump."));
				// Holds the inner exception text, or null when there is none, so the client gets
				// more than the generic message.
				json.Add(new JProperty("exception", ex.InnerException?.ToString()));
				Log.WebAPI.Error("-----------------------------------------------");
				Log.WebAPI.Error("Pump/DeletePump");
				Log.WebAPI.Error("There is an error at deleting this pump.");
				Log.WebAPI.Error("Message:" + ex.Message);
				Log.WebAPI.Error("Inner Exception:" + ex.InnerException?.ToString());
				return json;
			}
		}


		/// <summary>
		/// Decision order: not logged in gives UNAVAILABLE whatever the record says. No record
		/// gives AVAILABLE. If the record has no user, RECEIPT_RECEIVED gives READY with amounts,
		/// an in-progress status gives NOT READY, and any other status leaves the empty string. If
		/// the record has a user, RECEIPT_RECEIVED or ABORTED gives AVAILABLE, an in-progress
		/// status gives NOT READY, and anything else gives UNAVAILABLE.
		/// </summary>
		public OptionsReturn GetPumpStatus(string CardAcceptorId, int PumpNumber, bool isLoggedIn)
		{
			OptionsReturn optionsReturn = new OptionsReturn();
			OptionsModel optionsModel = new OptionsModel();
			optionsModel.details = new DetailsModel();
			var transactionActiveStatus = _unitOfWork.ActiveTransactionStatusRepository.GetAll().
				Where(x => x.CardAcceptorID == CardAcceptorId
			&& x.PumpNumber == PumpNumber).FirstOrDefault();
			string mes = "";
			if (!isLoggedIn)
			{
				mes = "UNAVAILABLE";
			}
			else
			{
				if (transactionActiveStatus != null)
				{
					if (string.IsNullOrEmpty(transactionActiveStatus.UserId))
					{
						if ((transactionActiveStatus.Status == "RECEIPT_RECEIVED"))
						{
							// A missing total or unit price counts as zero, so the quantity
							// division below is guarded.
							decimal totalAmount = transactionActiveStatus.Transaction.TotalAmount.HasValue ? decimal.Parse(transactionActiveStatus.Transaction.TotalAmount.Value.ToString()) : decimal.Zero;
							decimal unitPrice = transactionActiveStatus.Transaction.ProductUnitPrice.HasValue ? decimal.Parse(transactionActiveStatus.Transaction.ProductUnitPrice.Value.ToString()) : decimal.Zero;

							if (unitPrice != decimal.Zero)
							{
								// Quantity is derived from amount and price. For example, a total
								// of 50 at a unit price of 1.7 gives 29.41176..., which rounds to
								// 29.412. A zero price yields "0.00" instead of dividing by zero.
								optionsModel.details.quantity = decimal.Round(totalAmount / unitPrice, 3).ToString();
							}
							else
								optionsModel.details.quantity = "0.00";

							optionsModel.currency = transactionActiveStatus.Transaction.Currency;
							optionsModel.details.unitPrice = transactionActiveStatus.Transaction.ProductUnitPrice.ToString();
							optionsReturn.ProductCode = transactionActiveStatus.Transaction.ProductCode;

							optionsModel.totalPrice = transactionActiveStatus.Transaction.TotalAmount.ToString();
							mes = "READY";
							// The record is removed after its values are copied, so READY is
							// reported once; the next call finds no record and returns AVAILABLE.
							// A failed delete is only logged, and the READY response is still
							// returned.
							try
							{
								_unitOfWork.ActiveTransactionStatusRepository.Delete(transactionActiveStatus);
								_unitOfWork.Save();
							}
							catch (Exception ex)
							{
								Log.WebAPI.Error("Error removing active transaction. " + ex.Message);
							}
						}
						else if (transactionActiveStatus.Status == "TRIGGER_PULLED" ||
								transactionActiveStatus.Status == "WAITING_FOR_RESERVEPUMP_RESPONSE" ||
								transactionActiveStatus.Status == "WAITING_FOR_MOBILEAUTH_RESPONSE" ||
								transactionActiveStatus.Status == "PUMP_RESERVED" ||
								transactionActiveStatus.Status == "STARTED" ||
								transactionActiveStatus.Status == "WAITING_FOR_RECEIPT" ||
								transactionActiveStatus.Status == "COMPLETED" )
						{
							mes = "NOT READY";
						}
					}
					else
					{
						if (transactionActiveStatus.Status == "RECEIPT_RECEIVED" || transactionActiveStatus.Status == "ABORTED")
						{
							mes = "AVAILABLE";
						}
						else
							if (transactionActiveStatus.Status == "TRIGGER_PULLED" ||
								transactionActiveStatus.Status == "WAITING_FOR_RESERVEPUMP_RESPONSE" ||
								transactionActiveStatus.Status == "WAITING_FOR_MOBILEAUTH_RESPONSE" ||
								transactionActiveStatus.Status == "PUMP_RESERVED" ||
								transactionActiveStatus.Status == "STARTED" ||
								transactionActiveStatus.Status == "WAITING_FOR_RECEIPT" ||
								transactionActiveStatus.Status == "COMPLETED")
						{
							mes = "NOT READY";
						}
						else
						{
							mes = "UNAVAILABLE";
						}
					}
				}
				else
					mes = "AVAILABLE";
			}
			optionsReturn.Status = mes;
			optionsReturn.Options = optionsModel;
			return optionsReturn;
		}

		/// <summary>
		/// The decimal setting for each pump comes from the mandator of its terminal's station. A
		/// pump with no terminal keeps the default of two decimals.
		/// </summary>
		public List<PumpShortModel> MapToPumpModel(IQueryable<Pump> filteredPumps)
		{
			var pumpsResponseModel = new List<PumpShortModel>();
			string numberOfDecimals = "2";

			foreach (var filteredPump in filteredPumps)
			{
				// Reset on each pump so a previous pump's mandator setting does not carry over to
				// a pump without a terminal.
				numberOfDecimals = "2";
				if (filteredPump.TerminalGuid.HasValue)
				{
					var terminal = _unitOfWork.TerminalRepository.Find(filteredPump.TerminalGuid.Value);
					var mandatorGuid = terminal.Station.MandatorGuid;
					numberOfDecimals = _unitOfWork.MandatorRepository.Find(mandatorGuid).NumberOfDecimals;
				}
				var pumpModel = new PumpShortModel();
				pumpModel.Guid = filteredPump.Guid;
				pumpModel.PumpIdentifier = filteredPump.PumpIdentifier;
				pumpModel.PumpNumber = filteredPump.PumpNumber;
				pumpModel.TwintPumpQRCode = filteredPump.TwintPumpQRCode;
				var products = new List<ProductModel>();
				if (filteredPump.ProductPumpLinks != null)
				{
					foreach (var productPumpLink in filteredPump.ProductPumpLinks)
					{
						ProductModel productModel = new ProductModel();
						productModel.AdditionalProductCode = productPumpLink.Product.AdditionalProductCode.HasValue ? productPumpLink.Product.AdditionalProductCode.Value : 0;
						productModel.AdditionalProductText = productPumpLink.Product.AdditionalProductInfo;
						productModel.ProductCode = productPumpLink.Product.ProductCode;
						productModel.UnitMeasure = productPumpLink.Product.UnitMeasure;
						productModel.Sequence = productPumpLink.Sequence;
						// Any setting other than "2" or "3" leaves UnitPrice unset.
						if (numberOfDecimals == "2")
						{
							// Truncates rather than rounds. For example, 1.8769 × 100 = 187.69,
							// truncated to 187, divided by 100 gives 1.87.
							productModel.UnitPrice = (Math.Truncate(productPumpLink.Product.UnitPrice.Value * 100) / 100).ToString();
						}
						else
							if (numberOfDecimals == "3")
						{
							productModel.UnitPrice =productPumpLink.Product.UnitPrice.ToString();
						}
						products.Add(productModel);
					}
					// Products are sorted by the link's Sequence. When ProductPumpLinks is null,
					// Products stays unset.
					pumpModel.Products = products.OrderBy(s => s.Sequence).ToList();
				}

				pumpsResponseModel.Add(pumpModel);
			}
			return pumpsResponseModel;

		}

		/// <summary>
		/// Returns null when no pump has this QR code or the pump's terminal cannot be found. A
		/// pump without a terminal is searched under Guid.Empty.
		/// </summary>
		public TwintPumpModel GetPumpByTwintQRCode(string twintPumpQRCode)
		{
			var result = _unitOfWork.PumpRepository.GetAll().
				Where(p => p.TwintPumpQRCode == twintPumpQRCode).FirstOrDefault();

			if (result == null)
			{
				return null;
			}

			var pump = new TwintPumpModel();
			pump.Guid = result.Guid;
			pump.PumpIdentifier = result.PumpIdentifier;
			pump.PumpNumber = result.PumpNumber;
			pump.TerminalGuid = result.TerminalGuid.HasValue ? result.TerminalGuid.Value : Guid.Empty;
			pump.TwintPumpQRCode = result.TwintPumpQRCode;

			var terminal = _unitOfWork.TerminalRepository.GetAll().
				Where(t => t.Guid == pump.TerminalGuid).FirstOrDefault();

			if (terminal == null)
			{
				return null;
			}

			// Station and mandator are taken as the first match for their keys. Their fields fill
			// the location and logo data on the returned model.
			var station = _unitOfWork.StationRepository.GetAll().
				Where(s => s.Guid == terminal.StationGuid).FirstOrDefault();

			var mandator = _unitOfWork.MandatorRepository.GetAll().
				Where(m => m.Guid == station.MandatorGuid).FirstOrDefault();

			pump.WorkstationID = terminal.WorkstationID;
			pump.CardAcceptorID = station.CardAcceptorID;
			pump.Name = station.Name;
			pump.Town = station.Town;
			pump.MerchantLogo = mandator.MerchantLogo;
			return pump;
		}
	}

	/// <summary>
	/// Result of GetPumpStatus. ProductCode and the option amounts are filled only in the READY
	/// case; otherwise Options holds empty details.
	/// </summary>
	public class OptionsReturn
	{
		public string Status { get; set; }

		public OptionsModel Options { get; set; }

		public string ProductCode { get; set; }
	}
	/// <summary>
	/// Maps the snake_case fields of a token response, such as access_token and expires_in, onto
	/// properties when read with Newtonsoft.Json.
	/// </summary>
	internal class Token
	{
		[JsonProperty("token_type")]
		public string TokenType { get; set; }

		[JsonProperty("expires_in")]
		public int ExpiresIn { get; set; }

		[JsonProperty("ext_expires_in")]
		public int ExtExpiresIn { get; set; }

		[JsonProperty("access_token")]
		public string AccessToken { get; set; }
	}
}
