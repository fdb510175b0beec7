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
