// The site's script: obtanix.updatePartial refreshes a part of the page from a list's partial
// answer; obtanix.post calls a JSON action, shows its message and runs the script its data
// carries; forms with data-ajax="true" post by ajax, running a JSON answer's script or putting an
// HTML answer in the element that data-target names.
var obtanix = (function ($) {
    function partialUrl(url) {
        return url + (url.indexOf('?') < 0 ? '?' : '&') + 'partial=true';
    }
    function answer(r, target) {
        if (typeof r === 'string') {
            $(target).html(r);
            return;
        }
        if (r.message) alert(r.message.replace(/<br\s*\/?>/g, '\n'));
        if (typeof r.data === 'string') $.globalEval(r.data);
    }
    $(document).on('submit', 'form[data-ajax=true]', function (e) {
        e.preventDefault();
        var form = $(this);
        $.post(form.attr('action'), form.serialize(), function (r) {
            answer(r, form.data('target') || form);
            form.trigger('obtanix:done', [r]);
        });
    });
    // Lookup fields (the Autocomplete* and *SelectList editor templates): data-lookup names the
    // JSON action; a text input fills its datalist with each answer's data-lookup-value field as
    // the user types, a select gets the answer's options (keeping its current one) on load and
    // from the keyword typed in the input whose data-lookup-for names it. data-lookup-with names
    // a field of the same form whose value goes along (e.g. productId).
    function lookup(field, keyword) {
        var data = { keyword: keyword, length: 50 }, withName = (field.data('lookup-with') || '').toLowerCase();
        if (withName) field.closest('form').find(':input').each(function () {
            if (this.name && this.name.toLowerCase() === withName && $(this).val()) data[withName] = $(this).val();
        });
        $.getJSON(field.data('lookup'), data, function (r) {
            if (!r.success) return;
            if (field.is('select')) {
                var current = field.val() || '';
                field.find('option').filter(function () { return this.value && this.value !== current; }).remove();
                $.each(r.data, function (i, d) { if (String(d.Key) !== current) field.append($('<option>').val(d.Key).text(d.Title)); });
            } else {
                var list = $('#' + field.attr('list')).empty(), name = field.data('lookup-value') || 'Title';
                $.each(r.data, function (i, d) { list.append($('<option>').val(d[name]).text(d.Title)); });
            }
        });
    }
    $(document).on('input', 'input[data-lookup]', function () { lookup($(this), this.value); });
    $(document).on('input', 'input[data-lookup-for]', function () { lookup($('#' + $(this).data('lookup-for')), this.value); });
    $(function () { $('select[data-lookup]').each(function () { lookup($(this), ''); }); });
    return {
        updatePartial: function (url, selector) {
            $.get(partialUrl(url), function (html) { $(selector).html(html); });
            return false;
        },
        post: function (url, data, done) {
            $.post(url, data, function (r) {
                answer(r);
                if (done) done(r);
            });
            return false;
        },
        // Posts the ids checked in the container to the action, then reloads the page.
        postChecked: function (url, container, extra) {
            var data = $(container).find('input[name=id]:checked').serialize() + (extra ? '&' + extra : '');
            return this.post(url, data, function (r) { if (r.success) window.location.reload(); });
        }
    };
})(jQuery);
