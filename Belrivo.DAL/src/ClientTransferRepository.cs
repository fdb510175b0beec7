/*
 * Provides filtered lookups and guarded update and delete for client transfer records on top of a
 * shared repository base. Both Get overloads and Update go through either Find or the base
 * predicate Get. Find starts from GetAll and adds one Where clause for each filter argument that
 * is supplied, so callers get a deferred query they can compose further. Delete queues related
 * relation rows before removing the transfer itself.
 */
using Obtanix.Data;
using System;
using System.Data.Linq;
using System.Linq;
using System.Linq.Expressions;

namespace Belrivo.DAL
{
	public class ClientTransferRepository : RepositoryBase<ClientTransfer>
	{
		public ClientTransferRepository(BelrivoDataContext db) : base(db) { }

		/// <summary>
		/// When isLoadOut is null the lookup goes through the base predicate Get, so isLocal has no
		/// effect; only when isLoadOut has a value are both flags applied through Find, with
		/// isLocal defaulting to false.
		/// </summary>
		public ClientTransfer Get(Guid? id, bool? isLoadOut = null, bool? isLocal = false)
		{
			if (id == null) return null;

			if (isLoadOut.HasValue)
			{
				return Find(isLocal: isLocal, isLoadOut: isLoadOut).FirstOrDefault(d => d.ID == id);
			}

			return Get(d => d.ID == id);
		}


		/// <summary>
		/// A null or empty code returns null without querying; excludeIds lets a caller check
		/// whether a code is taken by any record other than the given ones.
		/// </summary>
		public ClientTransfer Get(string code, System.Collections.Generic.IEnumerable<Guid> excludeIds = null)
		{
			if (string.IsNullOrEmpty(code)) return null;

			return Find(excludeIds: excludeIds).FirstOrDefault(d => d.Code == code);
		}


		/// <summary>
		/// Null, empty or absent arguments add no condition, and every supplied filter is combined
		/// with AND, so calling with no arguments returns the same query as GetAll.
		/// </summary>
		public IQueryable<ClientTransfer> Find(string keyword = null, bool? isLocal = null, bool? isDraft = null, bool? isLoadOut = null, Guid? clientId = null, Guid? toClientId = null, string fromRMP = null, string toRMP = null, Guid? transferFromId = null,
			DateTime? sDate = default(DateTime?), DateTime? eDate = default(DateTime?), bool? hasRemaining = null, bool? isPacked = null, Guid? packingSlipId = null, string batchCode = null, Guid? batchId = null, System.Collections.Generic.IEnumerable<Guid> ids = null, System.Collections.Generic.IEnumerable<Guid> excludeIds = null)
		{
			var query = GetAll();

			if (ids != null)
			{
				query = query.Where(d => ids.Contains(d.ID));
			}

			if (transferFromId.HasValue)
				query = query.Where(d => d.TransferFromId == transferFromId);

			if (clientId.HasValue)
				query = query.Where(d => d.ClientId == clientId);

			if (toClientId.HasValue)
				query = query.Where(d => d.TransferTos.Count(e => e.ClientId == toClientId) > 0);

			if (!string.IsNullOrEmpty(keyword))
				query = query.Where(d => d.Code.Contains(keyword));

			if (!string.IsNullOrEmpty(fromRMP))
				query = query.Where(d => d.FromRMP == fromRMP);

			if (!string.IsNullOrEmpty(toRMP))
				query = query.Where(d => d.ToRMP == toRMP);


			if (isLoadOut != null)
			{
				query = query.Where(d => d.IsLoadOut == isLoadOut);
			}

			// Both date bounds are inclusive, so a record dated exactly sDate or eDate is kept.
			if (sDate != null)
			{
				query = query.Where(d => d.Date >= sDate);
			}
			if (eDate != null)
			{
				query = query.Where(d => d.Date <= eDate);
			}
			if (isDraft != null)
			{
				query = query.Where(d => d.IsDraft == isDraft);
			}
			if (hasRemaining != null)
			{
				// True keeps transfers with at least one item that still has RemainingStock above
				// zero; false keeps those where no item does, including transfers with no items.
				query = hasRemaining.Value ?
					query.Where(d => d.ClientTransferItems.Count(e => e.RemainingStock > 0) > 0)
					:
					query.Where(d => d.ClientTransferItems.Count(e => e.RemainingStock > 0) < 1);
			}

			if (packingSlipId != null)
			{
				// With a slip id, isPacked null or true keeps only that slip, while false also
				// admits unpacked transfers, for example to list candidates for the slip.
				query = isPacked.GetValueOrDefault(true)
					? query.Where(d => d.PackingSlipId == packingSlipId)
					: query.Where(d => d.PackingSlipId == packingSlipId || d.PackingSlipId == null);
			}
			else if (isPacked != null)
			{
				query = isPacked.Value
					? query.Where(d => d.PackingSlipId != null)
					: query.Where(d => d.PackingSlipId == null);
			}

			if (batchId.HasValue)
			{
				query = query.Where(d => d.ClientTransferItems.Count(e => e.BatchId == batchId) > 0);
			}
			if (!string.IsNullOrEmpty(batchCode))
			{
				// Both sides are lowercased so the batch number match ignores case.
				query = query.Where(d => d.ClientTransferItems.Count(e => e.ProductBatch.Number.ToLower() == batchCode.ToLower()) > 0);
			}

			if (excludeIds != null)
				query = query.Where(d => !excludeIds.Contains(d.ID));

			if (isLocal != null)
				query = query.Where(d => d.IsLocal == isLocal);

			return query;
		}


		/// <summary>
		/// The stored row must exist, otherwise an ArgumentException is thrown; the fetched row is
		/// then passed to Attach as the original so the table tracks obj as modified against those
		/// values.
		/// </summary>
		public override void Update(ClientTransfer obj)
		{
			CheckArg(obj, nameof(obj));
			var oldObj = Get(obj.ID, isLocal: false);

			if (oldObj == null)
				throw new ArgumentException(string.Format(Obtanix.Localization.OperatorRes.NotFindEditingObj, "Client transfer"));

			try
			{
				Table.Attach(obj, oldObj);
			}
			catch (System.InvalidOperationException)
			{
				// If Attach throws InvalidOperationException, pending conflicts are resolved with
				// KeepChanges, which keeps the current values and refreshes the rest from the
				// database.
				DB.ChangeConflicts.ResolveAll(RefreshMode.KeepChanges);
			}
		}


		/// <summary>
		/// Hides the base DB with the typed context so the relation table below can be reached.
		/// </summary>
		public new BelrivoDataContext DB { get { return (BelrivoDataContext)base.DB; } }

		/// <summary>
		/// Relation rows from both association sides are queued for deletion first, so the same
		/// submit removes them together with the transfer.
		/// </summary>
		public override void Delete(ClientTransfer obj)
		{
			DB.ClientTransferRelation.DeleteAllOnSubmit<ClientTransferRelation>(obj.ClientTransferRelations1);
			DB.ClientTransferRelation.DeleteAllOnSubmit<ClientTransferRelation>(obj.ClientTransferRelations);

			base.Delete(obj);
		}
	}
}
